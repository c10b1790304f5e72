using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// A container of resources, enumerable as IATVisualObject.
    /// </summary>
    public class ATVisualResourceContainer : IATVisualResourceContainer
    {
        /// <summary>
        /// Empty container.
        /// </summary>
        public ATVisualResourceContainer() : this(null)
        {
        }

        /// <summary>
        /// Container over the given resources.
        /// </summary>
        public ATVisualResourceContainer(ATVisualResourceCollection a_resources)
        {
            Resources = a_resources ?? new ATVisualResourceCollection();
        }

        /// <summary>
        /// The contained resources.
        /// </summary>
        public ATVisualResourceCollection Resources { get; }

        /// <summary>
        /// Adds a resource.
        /// </summary>
        public void AddChildResource(ATVisualResource a_resource)
        {
            Resources.Add(a_resource);
        }

        /// <summary>
        /// The resources as IATVisualObject.
        /// </summary>
        public IEnumerator<IATVisualObject> GetEnumerator()
        {
            foreach (ATVisualResource l_resource in Resources)
            {
                yield return l_resource;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
