/*
 * Lists the clerk skill kinds, with Null at 0 as the unset value.
 */
namespace SolroVio
{
    public enum ClerkSkillType
    {
        Null,
        OnLineCustomer,
        OffLineCustomer,
        ClickAddCustomer,
        CartonAppear,
        BossAppear,
        EloquenceAttack
    }
}
