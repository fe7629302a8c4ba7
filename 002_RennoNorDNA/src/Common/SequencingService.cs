/*
 * Renumbers the items of an observable collection in place, giving each its position counted from
 * 1, and returns the same collection instance.
 */
using System.Collections.ObjectModel;

namespace RennoNor.DNA.Common
{
    public static class SequencingService
    {
        /// <summary>
        /// set sequence number of collection
        /// </summary>
        public static ObservableCollection<T> SetCollectionSequence<T>(ObservableCollection<T> targetCollection)
            where T : ISequencedObject
        {
            // Numbering follows enumeration order from 1, so three items get 1, 2 and 3, and an
            // empty collection comes back untouched.
            int index = 1;
            ISequencedObject targetObj;

            foreach (T item in targetCollection)
            {
                targetObj = item as ISequencedObject;
                targetObj.SequenceNumber = index;
                index++;
            }

            return targetCollection;
        }
    }
}
