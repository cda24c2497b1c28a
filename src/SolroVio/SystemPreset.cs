/*
 * Text rows; SaveSystem uses rows 72 and 9 as format strings that take a level.
 */
namespace SolroVio
{
    public class SystemPreset : Preset<SystemPreset>
    {
        public string text;
    }
}
