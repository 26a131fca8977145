namespace BelveDex
{
    /// <summary>
    /// One row of a simple list; only txt is shown.
    /// </summary>
    public class Action_Bar_list
    {
        public string txt { get; set; }
    }
}
