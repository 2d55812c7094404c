// Stand-in for the VBA COM type library's interop assembly (Interop.VBA): the Collection interface
// the Aldelo code declares its kitchen-ticket argument as. No member of it is called.
using System.Runtime.InteropServices;

namespace VBA
{
    [ComImport, Guid("A4C46780-499F-101B-BB78-00AA00383CBB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Collection
    {
    }
}
