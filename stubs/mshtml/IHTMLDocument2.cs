// Stand-in for the MSHTML document interface (mshtml.IHTMLDocument2 of the Microsoft HTML Object
// Library), which no package registry serves: only the member the program calls, declared as the
// COM dispatch interface that the browser control's document implements.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        bool execCommand(string cmdID, bool showUI, object value);
    }
}
