namespace System.IO.I2C
{
    public interface IDeviceEvents
    {
        /// <summary>
        /// Called for each bus transaction, with its details carried in args.
        /// </summary>
        void Transaction(TransactionEventArgs args);
    }
}
