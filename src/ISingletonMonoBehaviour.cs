/// <summary>
/// Internal contract requiring implementers to expose a read-only boolean, isSingletonObject.
/// </summary>
internal interface ISingletonMonoBehaviour {
	bool isSingletonObject { get; }
}
