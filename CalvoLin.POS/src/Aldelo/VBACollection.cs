using System.Runtime.InteropServices;

namespace CalvoLin.POS.Aldelo
{
    /// <summary>
    /// An empty VBA collection to hand to Aldelo's COM calls that take one.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class VBACollection : VBA.Collection
    {
    }
}
