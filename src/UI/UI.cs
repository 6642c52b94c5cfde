// GemsSubscriptionRenew.cs imports the namespace UI and uses nothing in it: it holds no class here.
namespace UI
{
}
