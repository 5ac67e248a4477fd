/*
 * Models a code-model symbol holding two exception-documentation references, a parameter binding
 * and an optional parameter slot, each created in the constructor with this node as owner.
 * GetChild exposes these alongside inherited children by index 0 to 8. CollectChildren adds the
 * two exception references after the base set. Normalize fills an empty slot with a parameter
 * named "value" before base normalization runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Build.Framework;
internal sealed partial class ValueNode2 : Symbol, IOwner, IAnnotatable, ContextBase, System.IEquatable<ContextBase>, IPersistenceListener, IFactory
{
  public readonly ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference LeftBinding;
  public readonly ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference ValueBinding;
  public readonly ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference RightBinding;
  public readonly ReferenceNode.SingleReference<ParameterDeclaration>.NullableSingleReference ValueSlot;
  /// <summary>
  /// Frozen state comes from an annotation on the node, not from a field.
  /// </summary>
  public bool IsFrozen
  {
    get
    {
      return AnnotationExtensions.HasAnnotation(this, WellKnownNames.FlagsName);
    }
  }
  public LookupResult OwnerScope
  {
    get
    {
      return Scope4.Target;
    }
  }
  public override int Rank
  {
    get
    {
      return 9;
    }
  }
  public override bool IsDelegated
  {
    get
    {
      return false;
    }
  }
  public bool HasValue
  {
    get
    {
      return ValueBinding.IsNotDefault;
    }
  }
  /// <summary>
  /// True only when both exception references are set; one alone gives false.
  /// </summary>
  public bool HasBothBindings
  {
    get
    {
      return LeftBinding.IsNotDefault && RightBinding.IsNotDefault;
    }
  }
  /// <summary>
  /// Yields at most one item: the slot's target when set, otherwise an empty sequence.
  /// </summary>
  public override System.Collections.Generic.IEnumerable<ParameterDeclaration> TypeParameters
  {
    get
    {
      if (ValueSlot.IsNotDefault)
      {
        yield return ValueSlot.Target;
      }
    }
  }
  public ValueNode2()
  {
    LeftBinding = new ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference(this);
    RightBinding = new ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference(this);
    ValueSlot = new ReferenceNode.SingleReference<ParameterDeclaration>.NullableSingleReference(this);
    ValueBinding = new ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference(this);
  }
  public override void Accept(ICodeModelVisitor visitor, object state = null)
  {
    base.Accept(visitor, state);
    visitor.Visit(this, state);
  }
  /// <summary>
  /// Indices outside 0 to 8 return null instead of throwing; the order interleaves inherited
  /// children with this node's references.
  /// </summary>
  public override Child GetChild(int index)
  {
    Child child;
    switch (index)
    {
      case 0:
        child = Attributes;
        break;
      case 1:
        child = Declarations;
        break;
      case 2:
        child = LeftBinding;
        break;
      case 3:
        child = ValueBinding;
        break;
      case 4:
        child = Scope4;
        break;
      case 5:
        child = Modifiers;
        break;
      case 6:
        child = Name;
        break;
      case 7:
        child = RightBinding;
        break;
      case 8:
        child = ValueSlot;
        break;
      default:
        child = null;
        break;
    }
    return child;
  }
  /// <summary>
  /// Only the two exception references are added here; ValueBinding and ValueSlot are not.
  /// </summary>
  public override void CollectChildren(ChildCollector collector)
  {
    base.CollectChildren(collector);
    collector.Collect<ExceptionDocumentation>(LeftBinding);
    collector.Collect<ExceptionDocumentation>(RightBinding);
  }
  public override ContextBase Normalize()
  {
    // Runs before base.Normalize so base logic sees a filled slot; an existing target is kept, and
    // a new one is created under the current Scope4 target.
    if (ValueSlot.IsDefault)
    {
      ValueSlot.Target = new ParameterDeclaration((LookupResult)((object)ObjectTreeUtil.Create(Scope4.Target, null)), "value");
    }
    return base.Normalize();
  }
  protected override bool CanBeOverridden
  {
    get
    {
      // Overridable only when the member is neither static nor hiding.
      return !IsStatic && !IsHiding;
    }
  }
}
