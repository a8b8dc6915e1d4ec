/*
 * Exception subclass with the three usual constructors; it adds no fields beyond the base
 * Exception.
 */
using System;

public class DuplicatedSortTargetException : Exception {
    public DuplicatedSortTargetException () {}
    public DuplicatedSortTargetException (string message) : base (message) {}
    /// <summary>
    /// Stores the wrapped failure as InnerException.
    /// </summary>
    public DuplicatedSortTargetException (string message, Exception inner) : base (message, inner) {}
}
