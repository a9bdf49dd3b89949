namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// The dialog as the presenter sees it: the view together with its filtering model.
    /// </summary>
    public interface INewTemplateAdapter
    {
        void SubscribeAccept(EventDelegate listener);
        void SubscribeCancel(EventDelegate listener);
        void StartDialog();
        void Close();
        int SelectedIndex { get; }
        void FillSizeList(string[] displayList, string[] definitionList);
        void SetMaximumWidth(float maximumWidth);
        void SetMaximumHeight(float maximumHeight);
    }
}
