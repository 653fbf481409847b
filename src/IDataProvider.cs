/// <summary>
/// Callers and implementers must agree on parameter order and types.
/// </summary>
public interface IDataProvider {
	// Gets an object of requested type.
	// Multiple parameters can be passed to be more specific than simple "get me an item of the inventory".
	// Basic arguments can be a string (ugly - for example "HowBigIsTheSword,Damage,0")
	// or an object array (better - for example new object[] { "DamageInfo", "HowBigIsTheSword", 0 };)
	object[] getData(params object[] parameters);
}
