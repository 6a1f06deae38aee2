/*
 * Models a pin whose direction and power state live in cached fields, while derived classes move
 * values to and from the hardware through four abstract hooks. UpdateDirection and UpdateState
 * read into the cache, and CommitDirection and CommitState write from it. The public Direction and
 * State properties read or write through these hooks, and CachedDirection and CachedState let
 * derived classes fill the cache after a read. Each change to a cached value raises its event.
 * Flags that are set while the direction and state events run make the public properties throw if
 * a handler touches them, and event subscriptions are updated without locks.
 */
using System.Diagnostics;
using System.Globalization;

namespace System.IO.Pin
{
    /// <summary>
    /// Abstracts a logical input/output pin.
    /// </summary>
    public abstract class PinBase : IPin
    {
        /// <summary>
        /// These are format strings filled with a property name and an event name. The reading
        /// messages also get PropertyMethodMessage appended, which points to the cached property.
        /// </summary>
        private const string ReadingPropertyGenerallyRecursive = "Reading the {0} from the {1} event is likely to cause an infinite loop.";
        private const string SettingPropertyGenerallyRecursive = "Setting the {0} from the {1} event is likely to cause an infinite loop.";
        private const string PropertyMethodMessage = "Use {0} instead.";

        /// <summary>
        /// Holds the last direction read or written, and State uses it to decide whether to read
        /// the hardware or refuse a write.
        /// </summary>
        private PinDirection cachedDirection;
        /// <summary>
        /// Is committed as the pin's state when Direction is switched to Output, and is not written
        /// to hardware by itself.
        /// </summary>
        private PinState defaultState;
        private PinState cachedState;
        /// <summary>
        /// Is true only while DirectionChanged handlers run, and makes the Direction getter and
        /// setter throw during that time.
        /// </summary>
        private bool onDirectionChanged;
        /// <summary>
        /// Is true only while StateChanged handlers run, and makes the State getter and setter
        /// throw during that time.
        /// </summary>
        private bool onStateChanged;

        private EventHandler? directionChanged;
        private EventHandler? defaultStateChanged;
        /// <summary>
        /// Occurs when the pin's I/O direction is changed.
        /// </summary>
        public event EventHandler? DirectionChanged
        {
#pragma warning disable CA1502, CA1505
            // Subscribes without a lock by combining the handler with a snapshot and publishing it
            // with CompareExchange only if the field still holds that snapshot. If another thread
            // changed the field first, the loop retries with the value that CompareExchange
            // returned.
            add
            {
                EventHandler? current = directionChanged;
                EventHandler? original;
                do
                {
                    original = current;
                    EventHandler? combined = (EventHandler?)Delegate.Combine(original, value);
                    // CompareExchange returns the field's previous value, so a result equal to
                    // original means the swap took effect and the loop ends.
                    current = Threading.Interlocked.CompareExchange(ref directionChanged, combined, original);
                }
                while (current != original);
            }
            // Uses the same retry loop as add but with Delegate.Remove, so removing a handler that
            // is not subscribed leaves the list unchanged.
            remove
            {
                EventHandler? current = directionChanged;
                EventHandler? original;
                do
                {
                    original = current;
                    EventHandler? removed = (EventHandler?)Delegate.Remove(original, value);
                    current = Threading.Interlocked.CompareExchange(ref directionChanged, removed, original);
                }
                while (current != original);
            }
#pragma warning restore CA1502, CA1505
        }
        /// <summary>
        /// Occurs when the default power state of the pin is changed.
        /// </summary>
        public event EventHandler? DefaultStateChanged
        {
#pragma warning disable CA1502, CA1505
            add
            {
                EventHandler? current = defaultStateChanged;
                EventHandler? original;
                do
                {
                    original = current;
                    EventHandler? combined = (EventHandler?)Delegate.Combine(original, value);
                    current = Threading.Interlocked.CompareExchange(ref defaultStateChanged, combined, original);
                }
                while (current != original);
            }
            remove
            {
                EventHandler? current = defaultStateChanged;
                EventHandler? original;
                do
                {
                    original = current;
                    EventHandler? removed = (EventHandler?)Delegate.Remove(original, value);
                    current = Threading.Interlocked.CompareExchange(ref defaultStateChanged, removed, original);
                }
                while (current != original);
            }
#pragma warning restore CA1502, CA1505
        }
        private EventHandler? stateChanged;
        /// <summary>
        /// Occurs when the power state of the pin is changed.
        /// </summary>
        public event EventHandler? StateChanged
        {
#pragma warning disable CA1502, CA1505
            add
            {
                EventHandler? current = stateChanged;
                EventHandler? original;
                do
                {
                    original = current;
                    EventHandler? combined = (EventHandler?)Delegate.Combine(original, value);
                    current = Threading.Interlocked.CompareExchange(ref stateChanged, combined, original);
                }
                while (current != original);
            }
            remove
            {
                EventHandler? current = stateChanged;
                EventHandler? original;
                do
                {
                    original = current;
                    EventHandler? removed = (EventHandler?)Delegate.Remove(original, value);
                    current = Threading.Interlocked.CompareExchange(ref stateChanged, removed, original);
                }
                while (current != original);
            }
#pragma warning restore CA1502, CA1505
        }

        /// <summary>
        /// Reads the I/O direction of the pin into the <see cref="CachedDirection"/> property.
        /// </summary>
        protected abstract void UpdateDirection();
        /// <summary>
        /// Writes the I/O direction of the pin from the <see cref="CachedDirection"/> property.
        /// </summary>
        protected abstract void CommitDirection();
        /// <summary>
        /// Reads the power state of the pin into the <see cref="CachedState"/> property.
        /// </summary>
        protected abstract void UpdateState();
        /// <summary>
        /// Writes the power state of the pin from the <see cref="CachedState"/> property.
        /// </summary>
        protected abstract void CommitState();

        /// <summary>
        /// Gets or sets the cached I/O direction of the pin.
        /// </summary>
        public virtual PinDirection CachedDirection
        {
            get => cachedDirection;
            // Only derived classes set this, typically inside UpdateDirection. The event is raised
            // only when the value differs, so repeated identical reads stay silent.
            protected set
            {
                if (cachedDirection != value)
                {
                    cachedDirection = value;
                    OnDirectionChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the I/O direction of the pin.
        /// </summary>
        public virtual PinDirection Direction
        {
            // Each read asks the hardware through UpdateDirection, which is expected to store the
            // result via CachedDirection, and then returns the cache.
            get
            {
                if (onDirectionChanged)
                {
                    // A read from a handler produces, for example, "Reading the Direction from the
                    // DirectionChanged event is likely to cause an infinite loop." followed by
                    // "Use CachedDirection instead."
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ReadingPropertyGenerallyRecursive, nameof(Direction), nameof(DirectionChanged)) + Environment.NewLine + string.Format(CultureInfo.CurrentCulture, PropertyMethodMessage, nameof(CachedDirection), nameof(UpdateDirection)));
                }

                if (!onDirectionChanged)
                {
                    UpdateDirection();
                }

                return cachedDirection;
            }
            set
            {
                if (onDirectionChanged)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, SettingPropertyGenerallyRecursive, nameof(Direction), nameof(DirectionChanged)));
                }

                // Writing the current value skips the commit and the event.
                if (cachedDirection != value)
                {
                    // Before the pin switches to Output, its state is reset to defaultState and
                    // committed, so the pin drives its default level once the direction is
                    // committed. For example, with defaultState Low and cachedState High, Low is
                    // committed, StateChanged fires, and then the direction is committed. PinLink
                    // instances skip this reset.
                    if (value == PinDirection.Output && this is not PinLink && cachedState != defaultState)
                    {
                        // Apply the default state.
                        cachedState = defaultState;
                        CommitState();
                        OnStateChanged();
                    }

                    // The cache is set first because CommitDirection writes from the cache.
                    cachedDirection = value;
                    CommitDirection();
                    OnDirectionChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default power state of the pin.
        /// </summary>
        public virtual PinState DefaultState
        {
            get => defaultState;
            // The new value is only stored and announced, and it takes effect the next time
            // Direction is set to Output.
            set
            {
                if (defaultState != value)
                {
                    defaultState = value;
                    OnDefaultStateChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the cached power state of the pin.
        /// </summary>
        public virtual PinState CachedState
        {
            get => cachedState;
            // Derived classes set this from UpdateState, and it raises StateChanged only on a real
            // change.
            protected set
            {
                if (cachedState != value)
                {
                    cachedState = value;
                    OnStateChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the power state of the pin.
        /// </summary>
        public virtual PinState State
        {
            get
            {
                if (onStateChanged)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ReadingPropertyGenerallyRecursive, nameof(State), nameof(StateChanged)) + Environment.NewLine + string.Format(CultureInfo.CurrentCulture, PropertyMethodMessage, nameof(CachedState), nameof(UpdateState)));
                }

                // The hardware is read only while the direction is HiZ. For any other direction,
                // the last cached or written state is returned.
                if (!onStateChanged && cachedDirection == PinDirection.HiZ)
                {
                    UpdateState();
                }

                return cachedState;
            }
            set
            {
                if (onStateChanged)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, SettingPropertyGenerallyRecursive, nameof(State), nameof(StateChanged)));
                }

                // A write is rejected while the pin is HiZ, even if the value equals the cached
                // state.
                if (cachedDirection == PinDirection.HiZ)
                {
                    throw new InvalidOperationException("Cannot change state from a high-impedance pin.");
                }

                if (cachedState != value)
                {
                    // The cache is updated before CommitState because CommitState writes from it.
                    cachedState = value;
                    CommitState();
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="DirectionChanged"/> event.
        /// </summary>
        protected virtual void OnDirectionChanged()
        {
            // Handler exceptions are caught and traced as warnings, so a failing subscriber does
            // not undo or abort a setter whose commit already happened. Handlers after the failing
            // one in the multicast list are not invoked.
            try
            {
                onDirectionChanged = true;
                directionChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("{0} {1} from {2}.", GetType().Name, ex.GetType().Name, ex.Message);
            }
            finally
            {
                // Clearing the flag in finally makes Direction usable again whether handlers
                // return or throw.
                onDirectionChanged = false;
            }
        }

        /// <summary>
        /// Raises the <see cref="DefaultStateChanged"/> event.
        /// </summary>
        protected virtual void OnDefaultStateChanged()
        {
            // Unlike the other two raisers, this one sets no guard flag, so handlers may read
            // DefaultState, and setting it to a new value re-enters this method.
            try
            {
                defaultStateChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("{0} {1} from {2}.", GetType().Name, ex.GetType().Name, ex.Message);
            }
        }

        /// <summary>
        /// Raises the <see cref="StateChanged"/> event.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            try
            {
                onStateChanged = true;
                stateChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // The warning lists the pin's runtime type name, the exception type name and the
                // exception message.
                Trace.TraceWarning("{0} {1} from {2}.", GetType().Name, ex.GetType().Name, ex.Message);
            }
            finally
            {
                // Clearing the flag in finally makes State usable again after handlers return or
                // throw.
                onStateChanged = false;
            }
        }
    }
}
