/*
 * Lists the gallery labels, with Null at 0 as the unset value.
 */
namespace SolroVio
{
    public enum GalleryLabel
    {
        Null, Stroy, Customer, Boss
    }
}
