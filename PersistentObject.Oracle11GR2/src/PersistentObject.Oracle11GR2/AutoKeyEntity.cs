/*
 * Entity with an Int32 Id property that carries the Key attribute with argument true.
 */
using System;
using PersistentObject.Common.Attributes;

namespace PersistentObject.Oracle11GR2 {
  public class AutoKeyEntity {
    #region Key
    [Key(true)]
    public Int32 Id { get; set; }
    #endregion
  }
}
