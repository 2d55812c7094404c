/*
 * Two-value enum whose member names match the service operations PostTransactionEx and
 * AddToExistingCheckEx.
 */
namespace CalvoLin.MicrosSimphony
{
    public enum PosApiTransactionType
    {
        PostTransactionEx,
        AddToExistingCheckEx
    }
}
