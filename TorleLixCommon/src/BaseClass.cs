/*
 * Abstract base that keeps a class name, passed in by each subclass constructor, in the field _className.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Timers;

namespace TorleLix.Common;

[Serializable]
public abstract class BaseClass {
    #region Fields

    /// <summary>
    /// Set only in the constructor and readable by subclasses.
    /// </summary>
    protected readonly string _className;

    #endregion

    #region Constructors

    //----------Constructor / Destructor-----------------------
    protected BaseClass(string className) => _className = className;

    #endregion Constructors

    #region Methods

    #endregion Methods

    #region Operators
    #endregion Operators
}
