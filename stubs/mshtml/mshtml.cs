// Stand-in: replaces the primary interop assembly of Internet Explorer's HTML document
// (Microsoft.mshtml.dll), which SSO scripts are compiled against. It holds the document
// interface only; the stand-in browser (stubs/SHDocVw) has no HTML document.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        string title { get; set; }
        string url { get; set; }
    }
}
