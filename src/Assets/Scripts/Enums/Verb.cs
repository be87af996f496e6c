/// <summary>
/// The activated word affect that changes how the matching word changes the world/game state.
/// </summary>
public enum Verb
{
	Unassigned = 0,
	Produce = 1,
	/// <summary>
	/// Bit 12 (4096) marks the negated form; for example, NotProduce is 4096 | 1 = 4097.
	/// </summary>
	NotProduce = 4096|Produce,
	Consume = 2,
	NotConsume = 4096|Consume,
	Destroy = 3,
	NotDestroy = 4096|Destroy,
    Migrate = 4,
    NotMigrate = 4096|Migrate,
    Distribute = 5,
    NotDistribute = 4096|Distribute,
    /// <summary>
    /// DontFlag is that same bit 4096, which every Not value carries.
    /// </summary>
    DontFlag = 1<<12,
	/// <summary>
	/// VerbMask is 8191, covering bits 0 to 12, which holds the verb and its negation bit.
	/// </summary>
	VerbMask = (1<<13)-1,
}
