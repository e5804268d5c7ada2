namespace VelbeTo.Tools
{
    /// <summary>
    /// The steps of the guided tour; each names the help page's task anchor ("#task_" + step).
    /// </summary>
    public static class GuidedTourStages
    {
        public const string CreateToolkitSite = "new";
        public const string ModifyToolkitSite = "modify";
    }
}
