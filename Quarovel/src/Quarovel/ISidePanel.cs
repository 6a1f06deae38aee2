/*
 * Side-panel contract whose popup members default to no popup and no-op closing.
 */
namespace Quarovel
{
  public interface ISidePanel
  {
    string Caption { get; }

    bool PopupVisible
    {
      get => false;
    }

    bool ClosePopup()
    {
      return false;
    }

    void Close()
    {
    }
  }
}
