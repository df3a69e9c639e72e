/*
 * Static hub for notifications after a variable is added, edited or deleted. Internal code calls
 * the Raise methods, which invoke the matching event only when a handler is subscribed, and
 * IsDeleteEvent reports whether any delete handler exists. Because the events are static, handlers
 * stay attached until they are removed.
 */
namespace Bet.JellyPot
{
    public class Main
    {
        public static event VariableAfterChangeEventHandler OnVariableAfterAdd;
        public static event VariableAfterChangeEventHandler OnVariableAfterEdit;
        public static event VariableAfterChangeEventHandler OnVariableAfterDelete;

        internal static void RaiseAfterAddEvent(Variable v)
            {
            if (Main.OnVariableAfterAdd != null)
                Main.OnVariableAfterAdd(v);
            }

        internal static void RaiseAfterEditEvent(Variable v)
            {
            if (Main.OnVariableAfterEdit != null)
                Main.OnVariableAfterEdit(v);
            }

        internal static void RaiseAfterDeleteEvent(Variable v)
            {
            if (Main.OnVariableAfterDelete != null)
                Main.OnVariableAfterDelete(v);
            }

        internal static bool IsDeleteEvent()
            {
            return OnVariableAfterDelete != null;
            }
    }
}
