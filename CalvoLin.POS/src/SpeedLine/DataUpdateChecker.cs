/*
 * An empty class with no members, state or behaviour.
 */
namespace CalvoLin.POS.SpeedLine
{
    public class DataUpdateChecker
    {
    }
}
