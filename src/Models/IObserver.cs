namespace Models {
    /// <summary>
    /// View side of an observer pair; ISubject.SetView takes it and casts it to its own view
    /// interface.
    /// </summary>
    public interface IObserver {
    }
}
