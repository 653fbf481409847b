public interface IWebAPI {
    bool IsInitialized { get; }
	string BaseURL { get; set; }	// will normally need to be set before calling Request()
	bool Initialize(string baseURL);
	/// Request a WebMsg that should be transfered to the server
	/// Should call the callback when the request is finished
	bool Request(IWebMsg msg, System.Action<WebService.CWebServiceResult> callback, params object[] paramList);
}
