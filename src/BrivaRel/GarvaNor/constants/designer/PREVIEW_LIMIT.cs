namespace BrivaRel.GarvaNor.constants.designer
{
    /// <summary>
    /// Preview row limits of a designer setting (SSDesignerSetting.PreviewLimit; 0 = no limit).
    /// </summary>
    public enum PREVIEW_LIMIT : int
    {
        ALL = 0,
        MAX200 = 200
    }
}
