namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// The status codes the native matcher returns instead of a user id; the log lines of
    /// GetMatchingTemplateIdsWithScore print them by name.
    /// </summary>
    public partial class TemplateMatcher
    {
        public enum StatusOfCheck
        {
            UnprocessedError = -200,
            DuplicateUser = -7,
            InvalidTemplate = -6,
            NoTemplates = -3,
            NoLicense = -2,
            NotFound = -1
        }
    }
}
