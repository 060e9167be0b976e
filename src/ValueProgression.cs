/// <summary>
/// Four ways a value can progress: constant, random, eased, custom eased.
/// </summary>
public enum ValueProgression
{
    Constant, Random, Eased, EasedCustom
}
