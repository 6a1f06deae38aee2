/*
 * Describes a device to create: its type, its constructor arguments and a text label.
 */
namespace System.IO.I2C
{
	public class DeviceDescriptor
	{
		public Type Type;
		public object[] Args;
		public string Text;

		public DeviceDescriptor()
			: this(typeof (Device), new object[] {})
		{
		}
		public DeviceDescriptor(Type type, params object[] args)
			: this(string.Empty, type, args)
		{
			// A single string argument is taken as the label, leaving Args empty.
			if (args.Length == 1)
			{
				var text = args[0] as string;
				if (text != null)
				{
					Args = new object[] {};
					Text = text;
				}
			}
		}
		public DeviceDescriptor(string text, Type type, params object[] args)
		{
			Type = type;
			Args = args;
			Text = text;
		}
	}
}
