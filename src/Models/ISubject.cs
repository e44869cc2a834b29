/*
 * Subject side of an observer pairing, to which a view is attached through SetView.
 */
namespace Models {
    public interface ISubject {

        void SetView (IObserver view);

    }}
