/*
 * Carries a changed setting's new value; when no name is passed, the compiler fills in the calling
 * member's name.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Runtime.CompilerServices;

namespace Quarovel
{
  [CLSCompliant(false)]
  public class SettingChangedMessage : ValueChangedMessage<object>
  {
    public SettingChangedMessage(object value, [CallerMemberName] string? settingName = null) : base(value)
    {
      SettingName = settingName;
    }

    public string? SettingName { get; init; }
  }
}
