// GemsSubscriptionRenew.cs imports the namespace Holders and uses nothing in it: it holds no class here.
namespace Holders
{
}
