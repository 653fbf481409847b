/// <summary>
/// Values are numbered by position, so reordering changes what stored numbers mean.
/// </summary>
public enum AudioPickSubItemMode {
	Disabled, // never play this sub item
	Random, // randomly pick item. can also be custom code in the GetNextSubItemID function.
	RandomNotSameTwice,	// don't play the same item twice in a row, otherwise pick random
	Sequence, // play each subitem in sequence (according to subitem order value)
	SequenceWithRandomStart, // first pick random subitem, then always do the following sequence
	AllSimultaneously, // all sub items are played simulataneously (according to their order value)
	TwoSimultaneously, // two random sub items are played simultaneously
	/// <summary>
	/// Last value; new modes appended after it keep earlier numbers unchanged.
	/// </summary>
	StartLoopSequenceWithFirst // start a looping sequence at the first item (reversed order)
}
