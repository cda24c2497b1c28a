/*
 * Names the top UI tutorial targets, with Null at 0 as the unset value.
 */
namespace SolroVio.Tutorial
{
    public enum TopUITutorial
    {
        Null,
        Money,
        Level,
        Lottery
    }
}
