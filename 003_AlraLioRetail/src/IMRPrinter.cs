/*
 * Declares the dual COM interface that script hosts call, either late-bound through IDispatch or
 * through its vtable. It has five members, takes and returns only strings and numbers, and has no
 * behaviour of its own.
 */
using System.Runtime.InteropServices;

namespace AlraLio.Retail
{
    /// <summary>
    /// The COM interface MRPrinter offers to script hosts.
    /// </summary>
    [ComVisible(true)]
    [Guid("6F0B7E52-3C1A-4D8E-9B57-2A4C1E9D3F60")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMRPrinter
    {
        void PrintTemplate(string strXml);
        void PrintCOM(string strPrinterName, short sQuantity, int iLandscape, string strPaperName);
        string GetLanguageTemplateName(string strOldTemplate, string strNewLanguage);
        string GetLanguageTemplateNameEx(string strOldTemplate, string strNewLanguage, string sLabelSize);
        string TemplateSize(string templateName);
    }
}
