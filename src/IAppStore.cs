/// <summary>
/// Purchase flow: load products, buy by ID, then exactly one outcome callback.
/// </summary>
public interface IAppStore
{
    /// <summary>
    /// Download Store products info
    /// </summary>
    void DownloadProducts();
	
	/// <summary>
	/// Queries the products.
	/// </summary>
	void QueryProducts();
	
	/// <summary>
	/// Purchases the item.
	/// </summary>
	/// <param name='itemID'>
	/// Item ID.
	/// </param>
	void PurchaseItem(string itemID);
	
	/// <summary>
	/// Purchases the failed.
	/// </summary>
	void PurchaseFailed();
	
	/// <summary>
	/// Purchases successful.
	/// </summary>
	/// <param name='code'>
	/// Code.
	/// </param>
	void PurchaseSuccessful(string code);
}
