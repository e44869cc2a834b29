/*
 * Holds one NationStateMemento, replaced whole through its Memento property.
 */
namespace Models
{
    public class NationStateMemory
    {
        public NationStateMemory()
        {
        }

        public NationStateMemento Memento
        {
            get;
            set;
        }
    }
}
