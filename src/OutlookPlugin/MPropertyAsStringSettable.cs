namespace OutlookPlugin
{
    /// <summary>
    /// A settings class whose properties can be set by name from text, through
    /// PropertyAsStringSettable.SetPropertyAsString.
    /// </summary>
    public interface MPropertyAsStringSettable
    {
    }
}
