/*
 * Base for models, giving each an Id, a creation date and a nullable edition date.
 */
using System;

namespace WelvaDex.Data.Models
{
    public class ModelBase : IModelBase
    {
        /// <summary>
        /// TModel has no new() constraint, so a type without a public parameterless constructor
        /// fails only at run time.
        /// </summary>
        public static TModel CreateInstance<TModel>()
        {
            object obj = null;
            obj = Activator.CreateInstance(typeof(TModel));
            return (TModel)obj;
        }

        public Int64 Id { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? EditionDate { get; set; }
    }
}
