/*
 * Declares the model that narrows the label size list for the dialog and tracks the chosen size
 * and whether accepting is allowed. Listeners registered through the three Subscribe methods take
 * no arguments. The write-only setters are inputs, and the getters are read back.
 */
namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// Filters the label sizes shown in the dialog and tracks the chosen one.
    /// </summary>
    public interface INewTemplateAdapterModel
    {
        void SubscribeFilteredListChanged(EventDelegate listener);
        void SubscribeSelectionChanged(EventDelegate listener);
        void SubscribeAcceptEnabledChanged(EventDelegate listener);
        string SelectedFiltered { set; }
        int SelectedUnfilteredIndex { get; }
        string[] FilteredList { get; }
        void SetLabelList(string[] displayList, string[] definitionList);
        Dymo.Orientation PreferredOrientation { set; }
        float MaximumWidth { set; }
        float MaximumHeight { set; }
        string CurrentEnglishSize { get; }
        string CurrentMetricSize { get; }
        bool AcceptEnabled { get; }
    }
}
