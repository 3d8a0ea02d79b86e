/*
 * Implemented by types filled from a ModelBase-derived model instance.
 */
using WelvaDex.Data.Models;

namespace WelvaDex.App.ViewModels
{
    public interface IInitializableFromModel<TModel> where TModel : ModelBase
    {
        void InitializeFromModel(TModel response);
    }
}
