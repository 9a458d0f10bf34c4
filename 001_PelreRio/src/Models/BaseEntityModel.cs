/*
 * Base for SQLite-stored entities with a primary key Id of type T, plus a variant keyed by long.
 * Two entities match by unique property only when their runtime types are identical and their Ids
 * are equal.
 */
using SQLite;
using System.Collections.Generic;

namespace PelreRio.Models
{
    public abstract class BaseEntityModel<T> : IComparableByUniqueProperty
    {
        #region Properties
        [PrimaryKey]
        public virtual T Id { get; set; }
        #endregion

        #region Public functions
        public bool EqualsByUniqueProperty(IComparableByUniqueProperty compareTo)
        {
            if (compareTo is null)
            {
                return false;
            }

            if (GetType() != compareTo.GetType())
            {
                return false;
            }

            // Two entities that both still hold Id 0 count as equal.
            return compareTo is BaseEntityModel<T> otherModel &&
                EqualityComparer<T>.Default.Equals(Id, otherModel.Id);
        }
        #endregion
    }

    public abstract class BaseEntityModel : BaseEntityModel<long>
    {

    }
}
