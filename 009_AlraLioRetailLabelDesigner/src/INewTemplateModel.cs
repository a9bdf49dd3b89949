namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// The New Template dialog's model: the size lists, the chosen size and the result.
    /// </summary>
    public interface INewTemplateModel
    {
        void SubscribeShow(EventDelegate listener);
        void SubscribeClose(EventDelegate listener);
        void SubscribeSizeListChanged(EventDelegate listener);
        string[] DisplayList { get; }
        string[] DefinitionList { get; }
        string LabelSizeName { get; }
        int SelectedIndex { set; }
        System.Windows.Forms.DialogResult Run();
        void Accept();
        void Cancel();
    }
}
