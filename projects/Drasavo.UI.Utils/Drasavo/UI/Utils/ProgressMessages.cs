/*
 * Holds the two status texts of a long operation: the current step and its progress detail. Both
 * are set by the constructor and can be changed afterwards.
 */
namespace Drasavo.UI.Utils
{
    public class ProgressMessages
    {
        public ProgressMessages( string stepMessage, string progressMessage )
        {
            CurrentStepMessage = stepMessage;
            CurrentProgressMessage = progressMessage;
        }

        public string CurrentStepMessage
        {
            get;
            set;
        }

        public string CurrentProgressMessage
        {
            get;
            set;
        }
    }
}
