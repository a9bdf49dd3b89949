namespace AlraLio.Retail.UI.XP
{
    /// <summary>
    /// How a SkinnedButton draws its skin image: at its own size, centred, or stretched over the button.
    /// </summary>
    public enum SkinSizeMode
    {
        Normal,
        Center,
        Stretch
    }
}
