namespace SafeGuard.OutlookPlugin.UI
{
    /// <summary>
    /// For testing purposes only.
    /// This factory class provides a static function object Func that is used to return an instance of the interface IDialogHandlerFactory
    /// </summary>
    public class DialogHandlerFactory
    {
        internal static CreateDialogHandlerDelegate CreateDialogHandler
        {
            private get;
            set;
        }

        internal static IDialogHandler GetDialogHandler()
        {
            if (DialogHandlerFactory.CreateDialogHandler == null)
            {
                return new DialogHandler();
            }
            else
            {
                return DialogHandlerFactory.CreateDialogHandler();
            }
        }
    }
}
