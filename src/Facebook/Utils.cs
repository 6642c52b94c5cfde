// The namespace PanelClanManager imports; nothing of it is used.
namespace Facebook.Utils
{
}
