using Fentevan.Model;

namespace Fentevan.ViewModel
{
    /// <summary>
    /// A view model has an Id and notifies its changes, as a model does.
    /// </summary>
    public abstract class BaseViewModel : BaseModel
    {
    }
}
