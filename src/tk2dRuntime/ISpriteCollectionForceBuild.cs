namespace tk2dRuntime {
    /// <summary>
    /// Interface to check if the SpriteCollection has been submitted to another system.
    /// For tracking dependencies on excluded asssets.
    /// </summary>
    public interface ISpriteCollectionForceBuild {
        /// <summary>
        /// Check if the infomration for spriteCollection belongs to this component.
        /// <param name="spriteCollection">
        /// Sprite collection data to check ownership for.
        /// </param>
        /// </summary>
        bool UsesSpriteCollection (tk2dSpriteCollectionData spriteCollection);

        /// <summary>
        /// Forces the build for this instance. Only called if UsesSpriteCollection is true.
        /// </summary>
        void ForceBuild ();
    }
}
