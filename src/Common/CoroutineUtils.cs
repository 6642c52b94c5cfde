// The namespace PanelClanChat imports; nothing of it is used.
namespace Common.CoroutineUtils
{
}
