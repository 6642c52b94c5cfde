// Stand-in for Unity IAP's extension namespace (UnityEngine.Purchasing.Extension; billing is not rebuilt): the module type the configuration is built with.
namespace UnityEngine.Purchasing.Extension
{
	/// <summary>A store module handed to ConfigurationBuilder.Instance.</summary>
	public interface IPurchasingModule { }
}
