namespace FirstStrike.UI.Overlays {
    /// <summary>
    /// Overlay with calls for its first showing and for base loss, plus plain show and hide.
    /// </summary>
    public interface IOverlay {
        /// <summary>
        /// will be called when the overlay is shown for the first time
        /// </summary>
        void OnStart ();

        /// <summary>
        /// will be called when a mainbase is destroyed
        /// </summary>
        void OnBaseDestroy ();

        void Show ();

        void Hide ();
    }
}
