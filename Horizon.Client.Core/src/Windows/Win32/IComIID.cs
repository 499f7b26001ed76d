namespace Windows.Win32;

// Gives COM objects a convenient interface ID.
// https://github.com/microsoft/CsWin32/blob/2f01df110f85ce44dd5bc979f38a9884a41e4dd6/docfx/_DesignNotes/GenerateSetOfHighLevelTypesForACOMInterface.md
public interface IComIID {
    /// <summary>
    /// Static abstract, so the ID is read from the type itself without an instance.
    /// </summary>
    abstract static ref readonly Guid Guid { get; }
}
