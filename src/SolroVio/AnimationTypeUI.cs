/*
 * Names the two animation choices, and Cat, valued 0, is the default.
 */
namespace SolroVio
{
    public enum AnimationTypeUI
    {
        Cat, Dog
    }
}
