/*
 * Three contract stages, declared Unsigned, Signing, Signed, with ordinals 0 to 2.
 */
namespace OI2
{
    public enum ExtinguishContractState
    {
        Unsigned,
        Signing,
        Signed
    }
}
