using System.Diagnostics;
using System.Threading;

namespace System.IO.Pin
{
    /// <summary>Represents an in-code equivalent of a physical wire in a standard electronics circuit.</summary>
    public class PinLink : PinBase
    {
        private IPin target;
        private EventHandler targetChangingInternalEventHandlers;
        private EventHandler targetChangedInternalEventHandlers;

        /// <summary>The managed pin interfaced with the system GPIO hardware pin.</summary>
        public IPin Target
        {
            get => target;
            set
            {
                // Reassigning the current pin does nothing, so no events fire and no handlers are
                // doubled.
                if (Target != value)
                {
                    // Runs while the old pin is still in the field, so the changing step can
                    // detach from it. The changed step then runs after the new pin is stored, so
                    // it attaches to that one.
                    OnTargetChanging(this, null);
                    target = value;
                    OnTargetChanged(this, null);
                }
            }
        }

        /// <summary>
        ///     Indicates whether or not the link is orphaned.
        ///     <br/>
        ///     <br/>
        ///     The default value is <strong>true</strong>.
        ///     <br/>
        ///     <br/>
        ///     This value will return to <strong>true</strong> any time <see cref="Target"/> is <strong>null</strong>.
        /// </summary>
        public bool IsOrphaned => target == null;

        /// <summary>
        ///     Updates the <see cref="PinBase.CachedDirection" /> with the
        ///     <see cref="IPin.Direction"/> value of the <see cref="Target"/>.
        /// </summary>
        protected override void UpdateDirection()
        {
#pragma warning disable IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow
            // Every cache operation requires a linked pin and throws when there is none, rather
            // than using a stale cached value.
            if (this.target == null) throw new OrphanedLinkException();
#pragma warning restore IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow

            try
            {
                CachedDirection = target.Direction;
            }
            catch (IOException ioex)
            {
                Trace.TraceWarning("{0} is unable to update direction do to be IO error type {1}: {2}\n{0} will set itself to null!",
                    GetType().Name,
                    ioex.GetType().Name,
                    ioex.Message);

                // An IO failure is not passed to the caller. The link drops the pin instead, which
                // raises both target events with a null target, and later calls throw
                // OrphanedLinkException.
                Target = null;
            }
        }

        /// <summary>
        ///     Updates the <see cref="Target"/>'s <see cref="IPin.Direction" />
        ///     with the <see cref="PinBase.CachedDirection"/> value.
        /// </summary>
        protected override void CommitDirection()
        {
#pragma warning disable IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow
            if (this.target == null) throw new OrphanedLinkException();
#pragma warning restore IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow

            try
            {
                target.Direction = CachedDirection;
            }
            catch (IOException ioex)
            {
                Trace.TraceWarning("{0} is unable to commit direction do to be IO error type {1}: {2}\n{0} will set itself to null!",
                    GetType().Name,
                    ioex.GetType().Name,
                    ioex.Message);

                Target = null;
            }
        }

        /// <summary>
        ///     Queries the <see cref="Target" /> of itself to update the <see cref="PinBase.CachedState"/>.
        /// </summary>
        protected override void UpdateState()
        {
#pragma warning disable IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow
            if (this.target == null) throw new OrphanedLinkException();
#pragma warning restore IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow

            try
            {
                CachedState = target.State;
            }
            catch (IOException ioex)
            {
                Trace.TraceWarning("{0} is unable to commit direction do to be IO error type {1}: {2}\n{0} will set itself to null!",
                    GetType().Name,
                    ioex.GetType().Name,
                    ioex.Message);

                Target = null;
            }
        }

        /// <summary>
        ///     Applies <see cref="PinBase.CachedState"/> to this <see cref="PinLink.Target" />
        ///     , regardless of pin <see cref="PinBase.Direction" />.
        /// </summary>
        protected override void CommitState()
        {
#pragma warning disable IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow
            // The state is written whatever the cached direction is. Any refusal surfaces as an
            // exception from the pin.
            if (this.target == null) throw new OrphanedLinkException();
#pragma warning restore IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow

            try
            {
                target.State = CachedState;
            }
            catch (IOException ioex)
            {
                Trace.TraceWarning("{0} is unable to commit direction do to be IO error type {1}: {2}\n{0} will set itself to null!",
                    GetType().Name,
                    ioex.GetType().Name,
                    ioex.Message);

                Target = null;
            }
        }

        /// <summary>
        ///     Where inheriting classes can do work before the targeting logic runs.
        ///     <br />
        ///     Unhandled errors will be caught, traced, and continue execution. Errors will not propagate.
        /// </summary>
        protected virtual void OnTargetChanging(object sender, EventArgs args)
        {
#pragma warning disable IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow
            // Detach before the user handlers run. This happens even when no handlers are
            // registered, because the early return sits below it.
            if (this.target != null)
            {
                this.target.DirectionChanged -= pin_DirectionChanged;
                this.target.StateChanged -= pin_StateChanged;
            }

            try
            {
                // Copy the list once, so a handler removed on another thread between the null
                // check and the call cannot leave a null delegate to invoke.
                var handler = targetChangingInternalEventHandlers;
                if (handler == null) return;
                handler(sender, args);
            }
#pragma warning restore IDE0016, RCS1146, RECS0083 // the way this is formatted ensures reading clarity and logical flow
            catch (Exception ex)
            {
                // Handler failures are only traced, so one faulty subscriber cannot stop a re-link
                // already under way.
                Trace.TraceWarning("{0}._targetChangingInternalEventHandlers threw an unhandled exception of type {1}", GetType().Name, ex.GetType().Name);
                Trace.TraceWarning("{0}", ex.Message);
            }
        }

        /// <summary>
        ///     Where inheriting classes can do work after the targeting logic has run.
        ///     <br />
        ///     Unhandled errors will be caught, traced, and continue execution. Errors will not propagate.
        /// </summary>
        protected virtual void OnTargetChanged(object sender, EventArgs args)
        {
            if (this.target != null)
            {
                // Subscribe before reading the value, so a change that lands between the read and
                // the subscription still refreshes the cache.
                this.target.DirectionChanged += pin_DirectionChanged;

                CachedDirection = target.Direction;

                this.target.StateChanged += pin_StateChanged;

                CachedState = target.State;
            }

            try
            {
                // Same single read of the list as in the changing step.
                var handler = targetChangedInternalEventHandlers;
                if (handler == null) return;
                handler(sender, args);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("{0}._targetChangedInternalEventHandlers threw an unhandled exception of type {1}", GetType().Name, ex.GetType().Name);
                Trace.TraceWarning("{0}", ex.Message);
            }
        }

        private void pin_DirectionChanged(object sender, EventArgs args)
        {
            // A notice can arrive after the link was dropped on another path. The check ignores it
            // instead of throwing.
            if (this.target != null)
            {
                // Any exception is caught here, not only IOException, since it would otherwise
                // escape into the pin's own event raiser.
                try
                {
                    CachedDirection = target.CachedDirection;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("{0} could not query the target direction and threw an exception of type {1}: {2}", this.GetType().Name, ex.GetType().Name, ex.Message);
                    // Dropping the link also detaches this handler, so a failing pin stops calling
                    // back.
                    Target = null;
                }
            }
        }

        private void pin_StateChanged(object sender, EventArgs args)
        {
            // Same guard as the direction handler. A late state notice after unlinking is ignored.
            if (this.target != null)
            {
                try
                {
                    CachedState = target.CachedState;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("{0} could not query the target state and threw an exception of type {1}: {2}", this.GetType().Name, ex.GetType().Name, ex.Message);
                    // Unlinks on any failure, which also detaches this state handler.
                    Target = null;
                }
            }
        }

        /// <summary>
        ///     Hooking event for when the <see cref="Target" /> is about to change.
        ///     <br />
        ///     This event will be fired even if the new target value is <strong>null</strong>.
        /// </summary>
        public event EventHandler TargetChanging
        {
            add
            {
                // Lock-free add: read the current list, build a new combined one, and publish it
                // only if no other thread swapped the field in between. Otherwise retry with the
                // fresh value. Delegates are immutable, so a losing attempt leaves nothing
                // half-changed.
                while (true)
                {
                    var original = targetChangingInternalEventHandlers;
                    var replacement = (EventHandler)Delegate.Combine(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref targetChangingInternalEventHandlers, replacement, original), original)) break;
                }
            }
            remove
            {
                // Same compare-and-swap loop for removal. Removing a handler that was never added
                // gives back an equal list, so the exchange succeeds and the loop ends.
                while (true)
                {
                    var original = targetChangingInternalEventHandlers;
                    var replacement = (EventHandler)Delegate.Remove(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref targetChangingInternalEventHandlers, replacement, original), original)) break;
                }
            }
        }

        /// <summary>
        ///     Hooking event for when the <see cref="Target" /> has changed.
        ///     <br/>
        ///     This event will be fired even if the new target value is <strong>null</strong>.
        /// </summary>
        public event EventHandler TargetChanged
        {
            add
            {
                // Same lock-free add as TargetChanging, kept on its own field so the two events
                // never share a list.
                while (true)
                {
                    var original = targetChangedInternalEventHandlers;
                    var replacement = (EventHandler)Delegate.Combine(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref targetChangedInternalEventHandlers, replacement, original), original)) break;
                }
            }
            remove
            {
                // Same lock-free removal as TargetChanging.
                while (true)
                {
                    var original = targetChangedInternalEventHandlers;
                    var replacement = (EventHandler)Delegate.Remove(original, value);
                    if (ReferenceEquals(Interlocked.CompareExchange(ref targetChangedInternalEventHandlers, replacement, original), original)) break;
                }
            }
        }
    }
}
