/*
 * Base for plugins that keeps the callbacks the host hands over for vehicle data, side-panel
 * requests and print-availability changes. Each Register method stores its callback and then
 * raises a matching ready handler, so subclasses can react once the host is wired up; a handler
 * attached after registration misses that signal. The protected helpers invoke the stored
 * callbacks and do nothing while none is registered, and VehicleInformation calls the host's
 * callback on every read rather than caching it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Quarovel.Vehicle;

namespace Quarovel.Plugins;

public abstract class QuarovelPlugin : IQuarovelPlugin
{
  private Action? _notifyCanExecutePrintChangedCallback;
  private Func<VehicleInformation>? _vehicleInformationCallback;
  private Action<ISidePanel>? _sidePanelRequestCallback;
  private EventHandler? _vehicleInformationCallbackReady;
  private EventHandler? _openSidePanelCallbackReady;
  private EventHandler? _notifyCanExecutePrintChangedCallbackReady;
  private readonly IQuarovelPluginDescriptor _descriptor;
  private IEnumerable<object>? _contextButtons;

  /// <inheritdoc/>
  public abstract object? Content { get; }

  public IQuarovelPluginDescriptor Descriptor
  {
    get => _descriptor;
    init => _descriptor = value;
  }

  public virtual IEnumerable<object>? ContextButtons
  {
    get => _contextButtons;
    protected set => _contextButtons = value;
  }

  /// <summary>
  /// Returns the <see cref="VehicleInformation"/> instance the callback provides.
  /// </summary>
  protected VehicleInformation? VehicleInformation => _vehicleInformationCallback?.Invoke();

  /// <inheritdoc/>
  public void RegisterVehicleInformationCallback(Func<VehicleInformation> callback)
  {
    // Assigned before the ready handler fires, so handlers that read VehicleInformation already
    // reach the new callback.
    _vehicleInformationCallback = callback;
    _vehicleInformationCallbackReady?.Invoke(this, EventArgs.Empty);
  }

  /// <inheritdoc/>  
  public void RegisterSidePanelRequestCallback(Action<ISidePanel> callback)
  {
    _sidePanelRequestCallback = callback;
    _openSidePanelCallbackReady?.Invoke(this, EventArgs.Empty);
  }

  public void RegisterNotifyCanExecutePrintChanged(Action callback)
  {
    _notifyCanExecutePrintChangedCallback = callback;
    _notifyCanExecutePrintChangedCallbackReady?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Notifies the application that the availability of printing has changed.
  /// </summary>
  protected void NotifyCanExecutePrintChanged()
  {
    _notifyCanExecutePrintChangedCallback?.Invoke();
  }

  /// <summary>
  /// Requests to show the side panel.
  /// </summary>
  /// <param name="panel">Panel to show</param>
  protected void ShowSidePanel(ISidePanel panel)
  {
    _sidePanelRequestCallback?.Invoke(panel);
  }

  protected event EventHandler VehicleInformationCallbackReady
  {
    add
    {
      // Lock-free add: combine with the snapshot and publish only if no other thread changed the
      // field meanwhile; otherwise retry with the newer value.
      EventHandler? original, current = _vehicleInformationCallbackReady;
      do
      {
        original = current;
        var combined = (EventHandler)Delegate.Combine(original, value);
        current = Interlocked.CompareExchange(ref _vehicleInformationCallbackReady, combined, original);
      }
      while (current != original);
    }
    remove
    {
      EventHandler? original, current = _vehicleInformationCallbackReady;
      do
      {
        original = current;
        // Same retry loop for removal; Delegate.Remove returns the list unchanged when the handler
        // was never added.
        var removed = (EventHandler)Delegate.Remove(original, value);
        current = Interlocked.CompareExchange(ref _vehicleInformationCallbackReady, removed, original);
      }
      while (current != original);
    }
  }
}
