/*
 * Renders one Asciidoc API reference page per declaration by walking the code model as a visitor.
 * WritePage creates the CodeWriter, and the declaration's Visit overload writes the page in order:
 * header, base and derived types, extra content, documentation, then members. Every Visit gets a
 * context object: the Link sentinel or a string asks for an inline cross-reference, and anything
 * else asks for full rendering. PrepareMembers groups and sorts members, and PrintMembers writes
 * them under the titles in _sections with anchors built from _regions; Visit(Symbol) builds xref
 * targets that match those anchors. Documentation trees are written through an AsciidocListWriter
 * created by EnterHelper and released by ExitHelper, and node kinds that never appear in
 * documentation throw from NotExpected.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Asciidoc API reference page writer.
/// </summary>
internal sealed partial class AsciidocPageWriter : PageGenerator<DeclarationBase>, ICodeModelVisitor
{
    /// <summary>
    /// Active list and block writer for a documentation tree; it is null outside an
    /// EnterHelper/ExitHelper pair, and the documentation-node visitors below assume it is set.
    /// </summary>
    private AsciidocListWriter AdocHelper;
    /// <summary>
    /// Optional callback that receives the type's full name and the writer; PrintExtraContent skips
    /// it when null.
    /// </summary>
    private readonly Action<Context, CodeWriter> _extraContent;
    /// <summary>
    /// Decides whether a declaration belongs to the published API; types that fail it are not
    /// linked, not listed as derived types and not shown as attributes.
    /// </summary>
    private readonly Predicate<DeclarationBase> _isIncluded;
    /// <summary>
    /// Declaration whose page is being written; WritePage sets and clears it, and CurrentName reads
    /// it for warning messages.
    /// </summary>
    private DeclarationBase Module;
    /// <summary>
    /// Output writer for the current page; valid only inside WritePage, which disposes it and
    /// resets it to null.
    /// </summary>
    private CodeWriter Adoc;

    /// <summary>
    /// Fixes the order in which PrintModifiers writes flags, so a member with Static and Public
    /// prints public before static whatever order the flags were combined in.
    /// </summary>
    private static readonly Modifiers[] _modifiers =
    [
      Modifiers.Public,
      Modifiers.Protected,
      Modifiers.Internal,
      Modifiers.New,
      Modifiers.Abstract,
      Modifiers.Virtual,
      Modifiers.Override,
      Modifiers.Sealed,
      Modifiers.Static,
      Modifiers.Readonly,
      Modifiers.Volatile,
    ];

    /// <summary>
    /// Anchor suffixes for each region; index is the position of the region's title in <see cref="_sections"/>.
    /// </summary>
    private static readonly string?[] _regions =
    [
		"const-pub",  "ctor-pub",  "method-pub",  "op-pub",  "attrib-pub",
		"const-pro",  "ctor-pro",  "method-pro",  "op-pro",  "attrib-pro",
		"const-prv",  "ctor-prv",  "method-prv",  "op-prv",  "attrib-prv",
		"ext",
        "conf",
        "log",
        "ser",
    ];

    /// <summary>
    /// Section titles for documented regions.
    /// </summary>
    private static readonly string?[] _sections =
    [
        "Public / Constants", "Public / Constructors", "Public / Methods", "Public / Operators", "Public / Attributes", 
        "Protected / Constants", "Protected / Constructors", "Protected / Methods", "Protected / Operators", "Protected / Attributes", 
        "Private / Constants", "Private / Constructors", "Private / Methods", "Private / Operators", "Private / Attributes", 
        "Extensions",
        "Configuration",
        "Logging",
        "Serialization",
    ];

    /// <summary>
    /// Sentinel context compared by reference: passed to Accept, it asks for an inline
    /// cross-reference whose label Visit(Symbol) builds from the owner and member name, while a
    /// plain string context supplies the label itself.
    /// </summary>
    private static readonly object Link = "$Link$";

    public void Visit(AttributedSymbol node, object context)
    {
      throw NotExpected();
    }

    public void Visit(CompositeExpression node, object context)
    {
      throw NotExpected();
    }

    /// <summary>
    /// Writes the element type, then a non-breaking space and brackets, so an int array ends in
    /// &amp;nbsp;[&amp;nbsp;] after the int32 link.
    /// </summary>
    public void Visit(ArrayTypeReference node, object context)
    {
      node.Element.Value.Accept(this, null);
      Adoc.Write("&nbsp;", false).Write("[&nbsp;]", false);
    }

    public void Visit(MaxSizeExpression node, object context)
    {
      throw NotExpected();
    }

    public void Visit(LazyEvaluatedExpression node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ConditionalExpression2 node, object context)
    {
      // Writes the condition, the arithmetic symbol with no surrounding spaces, then the
      // alternative; any separator outside the five handled operators throws.
      node.Condition.Value.Accept(this, null);
      switch (node.Separator.Data)
      {
        case ArithmeticOperator.Add:
          Adoc.Write("+", false);
          break;
        case ArithmeticOperator.Subtract:
          Adoc.Write("-", false);
          break;
        case ArithmeticOperator.Multiply:
          Adoc.Write("*", false);
          break;
        case ArithmeticOperator.Divide:
          Adoc.Write("/", false);
          break;
        case ArithmeticOperator.Power:
          Adoc.Write("^", false);
          break;
        default:
          throw new Exception("Unknown operator: node.Operator.Value");
      }
      node.Alternative.Value.Accept(this, null);
    }

    public void Visit(BinaryExpression2 node, object context)
    {
      // Operands are separated from the symbol by spaces, as in a << b; only the five listed
      // operators are supported, and anything else throws.
      node.Left.Value.Accept(this, null);
      Adoc.Space(true);
      switch (node.Operator.Data)
      {
        case BinaryOperator.BitwiseAnd:
          Adoc.Write("&", false);
          break;
        case BinaryOperator.Divide:
          Adoc.Write("/", false);
          break;
        case BinaryOperator.BitwiseOr:
          Adoc.Write("|", false);
          break;
        case BinaryOperator.ShiftLeft:
          Adoc.Write("<<", false);
          break;
        case BinaryOperator.Subtract:
          Adoc.Write("-", false);
          break;
        default:
          throw new Exception(string.Format("Unsupported operator: {0}", node.Operator.Data));
      }
      Adoc.Space(true);
      node.Right.Value.Accept(this, null);
    }

    public void Visit(ExceptionDocumentation node, object context)
    {
      throw NotExpected();
    }

    public void Visit(BoolFlagNode node, object context)
    {
      Adoc.Write(node.Enabled.Data ? "true" : "false", false);
    }

    public void Visit(BinaryExpression3 node, object context)
    {
      // The relational symbol is written before the single operand, for example >= 0, so this node
      // shows a bound rather than a two-sided comparison.
      switch (node.Operator.Data)
      {
        case BinaryOperator.GreaterThan:
          Adoc.Write(">", false);
          break;
        case BinaryOperator.GreaterThanOrEqual:
          Adoc.Write(">=", false);
          break;
        case BinaryOperator.LessThan:
          Adoc.Write("<", false);
          break;
        case BinaryOperator.LessThanOrEqual:
          Adoc.Write("<=", false);
          break;
        default:
          throw new Exception(string.Format("Unknown operator: {0}", node.Operator.Data));
      }
      node.Operand.Value.Accept(this, null);
    }

    public void Visit(UnaryExpression3 node, object context)
    {
      Adoc.OpenParen();
      node.Operand.Value.Accept(this, null);
      Adoc.Close();
    }

    public void Visit(EmptyNode2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ReferenceExpression node, object context)
    {
      // Writes the referenced declaration as a link in parentheses, then a space and the inner
      // expression.
      Adoc.OpenParen();
      node.Reference.Value.Accept(this, Link);
      Adoc.Close().Space(true);
      node.Inner.Value.Accept(this, null);
    }

    public void Visit(WrappedExpression node, object context)
    {
      throw NotExpected();
    }

    public void Visit(NameHolder node, object context)
    {
      // Embedded single quotes are doubled so the value stays inside the surrounding quotes: it's
      // is written as 'it''s'.
      Adoc.Open("'").Write(node.Names.Value.Replace("'", "''"), false).Close();
    }

    public void Visit(ClassSymbol2 node, object context)
    {
      // A link request writes nothing for this node kind; full rendering writes the page sections
      // in a fixed order: header, base types, derived types, extra content, documentation,
      // members.
      if (IsLinkRequest(context))
      {
        return;
      }
      PrintTypeHeader(node);
      PrintBaseTypes(node);
      PrintDerivedTypes(node);
      PrintExtraContent(node);
      PrintDocumentation(node);
      PrintMembers(node);
    }

    public void Visit(TypeSymbol2 node, object context)
    {
    }

    public void Visit(IdentifiedNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(TextFilterNode node, object context)
    {
      // A source block must start on its own line; inside a list, a + line first attaches the
      // block to the current item as a list continuation.
      Adoc.EnsureLineStart();
      if (AdocHelper.IsNested)
      {
        Adoc.Write("+", false).NewLine(1);
      }
      // Entities are decoded before formatting, and whether the node is last is judged with
      // IsDefaultNode as the filter.
      AdocHelper.WriteSourceBlock(XmlDocFormatter.Format(DecodeEntities(node.Text.Value), ". ", ""), ObjectTreeUtil.IsLast(node, IsDefaultNode), null);
    }

    public void Visit(NamedNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(HeaderNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(TernaryOperation node, object context)
    {
      throw NotExpected();
    }

    public void Visit(EmptyMember node, object context)
    {
    }

    public void Visit(Statement3 node, object context)
    {
    }

    public void Visit(Expression2 node, object context)
    {
    }

    public void Visit(ItemListNode node, object context)
    {
      // Writes the items as inline code inside brackets, then a hard line break ( +), and clears
      // the helper's current block so the following text starts a new one.
      Adoc.Open("`[", "]`");
      node.Items.Value.Accept(this, null);
      Adoc.Close();
      Adoc.Space(true).Write("+", false).NewLine(1);
      AdocHelper.CurrentBlock.Clear();
    }

    public void Visit(ConstructorInitializer node, object context)
    {
    }

    public void Visit(EmptyNode3 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(DeferredMember node, object context)
    {
    }

    public void Visit(NoopStatement node, object context)
    {
      Adoc.Write("!", false);
    }

    public void Visit(ListNode3 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(LeafNode node, object context)
    {
      // Writes default(...) around a link to the referenced type.
      Adoc.Write("default", false).OpenParen();
      node.Reference.Value.Accept(this, Link);
      Adoc.Close();
    }

    public void Visit(TypeSymbol3 node, object context)
    {
      // Delegates get only a header, extra content and documentation; their parameters and return
      // value are printed inside the header sidebar by PrintTypeHeader.
      if (IsLinkRequest(context))
      {
        return;
      }
      PrintTypeHeader(node);
      PrintExtraContent(node);
      PrintDocumentation(node);
    }

    public void Visit(FilterGroupNode node, object context)
    {
      // One list writer serves the whole documentation tree; the finally releases it even when a
      // child throws, so the next EnterHelper does not fail.
      EnterHelper();
      try
      {
        if (node.Secondary.HasValue)
        {
          // Secondary sections are written before primary ones.
          VisitAll<SingleChildNode>(node.Secondary, Link);
        }
        if (node.Primary.HasValue)
        {
          VisitAll<SingleChildNode>(node.Primary, Link);
        }
        if (node.Members.HasValue)
        {
          foreach (MemberSourceNode member in node.Members)
          {
            // Each member becomes a description-list item: a // comment line, the member link as
            // the term, a :: marker, then the member's nested documentation.
            AdocHelper.CloseBlock();
            Adoc.Write("//", false).NewLine(1);
            member.Members.Definition.Accept(this, Link);
            Adoc.Write(":: ", false).NewLine(1);
            AdocHelper.CurrentBlock.Clear();
            VisitAll<FilterNodeBase>(member.Nested, Link);
            AdocHelper.EndListItem(true);
          }
        }
        if (node.Types.HasValue)
        {
          // All type references share a single See also:: item, joined by hard line breaks ( +)
          // except after the last one.
          AdocHelper.CloseBlock();
          Adoc.Write("//", false).NewLine(1);
          Adoc.Write("See also::", false).NewLine(1);
          foreach (TypeLookupNode type in node.Types)
          {
            type.Lookup.Definition.Accept(this, Link);
            if (!ObjectTreeUtil.IsLast(type, null))
            {
              Adoc.Write(" +", false).NewLine(1);
            }
          }
          AdocHelper.EndListItem(true);
        }
      }
      finally
      {
        ExitHelper();
      }
    }

    public void Visit(PairNode2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(NamedString node, object context)
    {
    }

    public void Visit(BinaryOperation node, object context)
    {
      throw NotExpected();
    }

    public void Visit(OverloadSet2 node, object context)
    {
      if (IsLinkRequest(context))
      {
        return;
      }
      PrintTypeHeader(node);
      PrintExtraContent(node);
      PrintDocumentation(node);
      // Enum values are listed under a fixed Public / Constants heading instead of going through
      // PrepareMembers, and they are visited with a null context so each renders in full.
      Adoc.Write("== Public / Constants", false).NewLine(2);
      VisitAll<ConstantExpression>(node.Overloads, null);
    }

    public void Visit(ConstantExpression node, object context)
    {
    }

    public void Visit(MemberSourceNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(CallableSymbol node, object context)
    {
    }

    public void Visit(ReferenceNode2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(OwnerScope node, object context)
    {
    }

    public void Visit(TextStyleNode node, object context)
    {
      // Gathers the plain text under the style node, turning DefaultNode children into spaces, so
      // the whole run gets one emphasis; any other child kind throws.
      CharArrayBuilder text = new CharArrayBuilder(32);
      EmphasisKind emphasis;
      switch (node.Style.Data)
      {
        case TextStyle.Bold:
          emphasis = EmphasisKind.Bold;
          break;
        case TextStyle.Italic:
          emphasis = EmphasisKind.Italic;
          break;
        case TextStyle.Monospaced:
          emphasis = EmphasisKind.Monospace;
          break;
        case TextStyle.Underline:
          emphasis = EmphasisKind.Underline;
          break;
        default:
          throw new Exception("Unknown text style: " + node.Style.Data.ToString());
      }
      foreach (FilterNodeBase part in node.Child)
      {
        if (part is TextNode3 textNode)
        {
          text.Append(textNode.Text.Value);
        }
        else if (part is SingleTextNode singleText)
        {
          text.Append(singleText.Text.Value);
        }
        else if (part is DefaultNode)
        {
          text.Append(" ");
        }
        else
        {
          throw new Exception("Unknown formatted text part: " + part);
        }
      }
      // Entities are decoded once on the joined text, which is then written as inline formatted
      // text.
      AdocHelper.WriteFormattedText(DecodeEntities(text.ToString()), emphasis, BlockKind.Inline);
    }

    public void Visit(BranchNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(CompositeNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ChildSequence node, object context)
    {
      node.Items.Definition.Accept(this, Link);
    }

    public void Visit(ConditionNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ForwardingSymbol node, object context)
    {
      throw NotExpected();
    }

    public void Visit(IntegerExpression node, object context)
    {
      Adoc.Write(node.Value.Data.ToString(), false);
    }

    public void Visit(ModifierNode node, object context)
    {
      // With IsReadOnly set, the timestamp is written in hex after an 0x prefix; otherwise it is
      // written as a plain number.
      if (node.IsReadOnly.Data)
      {
        Adoc.Write("0x", false);
      }
      Adoc.Write(TextBuilder.FormatLong(node.Timestamp.Data, node.IsReadOnly.Data ? NumberStyle.Hex : NumberStyle.None), false);
    }

    public void Visit(AnnotatedNode node, object context)
    {
      // Same section order as class pages: header, bases, derived types, extra content,
      // documentation, members.
      if (IsLinkRequest(context))
      {
        return;
      }
      PrintTypeHeader(node);
      PrintBaseTypes(node);
      PrintDerivedTypes(node);
      PrintExtraContent(node);
      PrintDocumentation(node);
      PrintMembers(node);
    }

    public void Visit(Sequence node, object context)
    {
      // Writes both bounds joined by .., as in 1..10.
      node.First.Value.Accept(this, null);
      Adoc.Write("..", false);
      node.Second.Value.Accept(this, null);
    }

    public void Visit(GroupNode2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(MemberGroup2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(CoreTypeRegistry node, object context)
    {
      throw NotExpected();
    }

    public void Visit(EmptyNode node, object context)
    {
      // A break right after another break is reported as a warning naming the page and then
      // dropped, whereas DefaultNode skips it silently.
      if (Adoc.AtLineBreak)
      {
        Errors.Report(ConfigMessageFactory.Create("Consecutive inline line breaks: " + CurrentName, ConfigMessageKind.Warning));
        return;
      }
      AdocHelper.WriteListContinuation(ObjectTreeUtil.IsLast(node, IsDefaultNode));
    }

    public void Visit(ContextNode node, object context)
    {
      // Writes one list item: the marker, then closes any open block, writes the item body and
      // ends the item, then checks the list state with whether this is the last item.
      AdocHelper.WriteListMarker();
      AdocHelper.CloseBlock();
      VisitAll<FilterNodeBase>(node.Scope2, Link);
      AdocHelper.EndListItem(true);
      AdocHelper.CheckInList(ObjectTreeUtil.IsLast(node, null));
    }

    public void Visit(ScopeNode node, object context)
    {
      // A list starts on a fresh line after one more newline; BeginList gets true only for
      // ListStyle.Ordered.
      Adoc.EnsureLineStart().NewLine(1);
      AdocHelper.BeginList(node.ContextValue.Data == ListStyle.Ordered);
      VisitAll<ContextNode>(node.Contexts, Link);
      AdocHelper.EndList(ObjectTreeUtil.IsLast(node, IsDefaultNode));
      // After the list, the writer returns to line start and the current block is cleared so later
      // text starts a new block.
      Adoc.EnsureLineStart();
      AdocHelper.CurrentBlock.Clear();
    }

    public void Visit(ReferenceBase node, object context)
    {
    }

    public void Visit(ReferenceLeaf node, object context)
    {
      node.target.Value.Accept(this, null);
    }

    public void Visit(PairNode3 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(NamedReference node, object context)
    {
      // Writes the qualifier expression, then a link to the named member.
      node.Qualifier.Value.Accept(this, null);
      node.namedMembers.Definition.Accept(this, Link);
    }

    public void Visit(TypedExpression node, object context)
    {
      node.Expression.Value.Accept(this, null);
      // Writes the expression, the writer's type separator, then the type reference's raw text.
      Adoc.TypeSeparator().Write((string)node.TypeRef.Value, false);
    }

    public void Visit(Symbol node, object context)
    {
      if (IsLinkRequest(context))
      {
        // A non-nested symbol is replaced by its root's implementation, so the link points at that
        // declaration's owner and anchor.
        if (!node.IsNested)
        {
          node = node.Root.Implementation;
        }
        string region;
        // Enum values carry no region suffix, which matches the bare [#name] anchor written for
        // them further down.
        if (node is ConstantExpression)
        {
          region = null;
        }
        else
        {
          // The region title from GetRegion is looked up in _sections, and its index picks the
          // anchor suffix from _regions; a title that is not in _sections throws.
          int index = Array.IndexOf(_sections, GetRegion(node));
          if (index < 0)
          {
            throw new Exception("Member has unknown region: " + (string)node.DeclaredType);
          }
          // Overloads get a 1-based number: Public / Methods is index 2 and gives method-pub, and
          // the second of three overloads (Index 1, Count 3) gives method-pub-2, matching the
          // anchors PrintMembers writes.
          region = node.Range.Count > 1 ? string.Format("{0}-{1}", _regions[index], node.Range.Index + 1) : _regions[index];
        }
        DeclarationBase owner = node.RequiredOwner.Primary;
        string page = owner.FullName.Normalize().ToString();
        string ownerName = owner.Name.Value;
        // For owners with AllMethodsFlagged, a trailing Extensions is stripped from both the page
        // and the label, so owner Foo.BarExtensions links to page Foo.Bar with the label
        // Bar.Member.
        if (owner.AllMethodsFlagged)
        {
          if (page.EndsWith("Extensions"))
          {
            page = page.Substring(0, page.Length - "Extensions".Length);
          }
          if (ownerName.EndsWith("Extensions"))
          {
            ownerName = ownerName.Substring(0, ownerName.Length - "Extensions".Length);
          }
        }
        // Full link shape is xref:api/Page.adoc#Name-suffix[label], where the label is Owner.Name
        // for the Link sentinel or the context string otherwise, followed by a superscript
        // overload number when there are overloads.
        Adoc.Write("xref:api/", false).Write(page, false).Write(".adoc#", false).Write(node.Name.Value, false);
        if (region != null)
        {
          Adoc.Write("-", false).Write(region, false);
        }
        Adoc.Write("[", false);
        if (context == Link)
        {
          Adoc.Write(ownerName, false).Write(".", false).Write(node.Name.Value, false);
        }
        else
        {
          Adoc.Write((string)context, false);
        }
        if (node.Range.Count > 1)
        {
          Adoc.Open("^").Write((node.Range.Index + 1).ToString(), false).Close();
        }
        Adoc.Write("]", false);
        return;
      }
      // Full rendering begins here; a ConstructorInitializer is never also handled as a
      // ClassSymbol3 method.
      ConstructorInitializer constructor = node as ConstructorInitializer;
      ClassSymbol3 method = constructor != null ? null : node as ClassSymbol3;
      ValueNode2 property = node as ValueNode2;
      OwnerScope attribute = node as OwnerScope;
      EmptyMember constant = node as EmptyMember;
      ConstantExpression enumValue = node as ConstantExpression;
      // Documentation is taken from the root's implementation rather than from this node, and it
      // may be null.
      FilterGroupNode docs = node.Root.Implementation.Declarations.ValueOrNull;
      if (enumValue != null)
      {
        string name = enumValue.Name.Value;
        Adoc.Open("[#", "]").Write(name, false).Close().NewLine(1);
        Adoc.Write("=== ", false).Write(name, false).NewLine(2);
      }
      // The signature sits in a **** sidebar: attributes, modifiers, the member kind in code, its
      // bold name, then a -> summary.
      Adoc.Write("****", false).NewLine(2);
      PrintAttributes(node.Attributes);
      PrintMemberModifiers(node);
      Adoc.Open("`");
      if (constructor != null)
      {
        Adoc.Write("constructor", false);
      }
      else if (method != null)
      {
        // A named ClassSymbol3 is shown as an operator, and an indexed ValueNode2 (HasValue) is
        // shown as an operator named [].
        Adoc.Write(method.HasName ? "operator" : "method", false);
      }
      else if (property != null)
      {
        Adoc.Write(property.HasValue ? "operator" : "attribute", false);
      }
      else if (attribute != null)
      {
        Adoc.Write("attribute", false);
      }
      else if (constant != null || enumValue != null)
      {
        Adoc.Write("constant", false);
      }
      else
      {
        throw new Exception("Unknown member: " + node);
      }
      Adoc.Close().Space(true);
      Adoc.Open("`*", "*`");
      if (method != null && method.HasName)
      {
        // Asterisks in operator names are wrapped as +*+ so they are not read as bold markup
        // inside the `*...*` span.
        Adoc.Write(method.FullName.Value.Replace("*", "+*+"), false);
      }
      else if (property != null && property.HasValue)
      {
        Adoc.OpenBracket().Close();
      }
      else
      {
        Adoc.Write(node.Name.Value, false);
      }
      if (node.Range.Count > 1)
      {
        Adoc.Open("^").Write((node.Range.Index + 1).ToString(), false).Close();
      }
      Adoc.Close();
      // Depending on the kind, the ``(...)`` summary holds the constant value and its type, the
      // enum integer and int32, the generic parameter count, get/set access, or the attribute
      // type.
      Adoc.Space(true).Write("->&nbsp;", false).Open("``(", ")``");
      if (constant != null)
      {
        constant.Arguments.Value.Accept(this, null);
        Adoc.Colon();
        constant.Scope4.Value.Accept(this, Link);
      }
      if (enumValue != null)
      {
        Adoc.Write(enumValue.IntValue.Data.ToString(), false);
        Adoc.Colon();
        PrintBuiltinLink("int32");
      }
      if (constructor != null || method != null)
      {
        // Counts the type parameters; IsDelegated removes one, and a count of zero is not written,
        // so 2 with IsDelegated prints 1.
        int count = System.Linq.Enumerable.Count(node.TypeParameters);
        if (node.IsDelegated)
        {
          count--;
        }
        if (count > 0)
        {
          Adoc.Write(count.ToString(), false);
        }
      }
      if (property != null)
      {
        bool canGet = property.LeftBinding.HasValue;
        bool canSet = property.RightBinding.HasValue;
        // Lists the accessors that are present; a property with neither writes nothing between the
        // parentheses.
        if (canGet & canSet)
        {
          Adoc.Write("get,set", false);
        }
        else if (canGet)
        {
          Adoc.Write("get", false);
        }
        else if (canSet)
        {
          Adoc.Write("set", false);
        }
      }
      if (attribute != null)
      {
        attribute.Scope4.Value.Accept(this, Link);
      }
      Adoc.Close().NewLine(2);
      if (property != null)
      {
        // An indexer's index parameter is documented as in, before the value slot.
        if (property.HasValue)
        {
          PrintParameter(docs, property.ValueBinding.Value, ParameterSemantics.In);
        }
        // A property's value slot is shown as out when only its getter is visible, as in when only
        // the setter is visible, and as ref otherwise.
        PrintParameter(docs, property.ValueSlot.Value, property.LeftBinding.HasValue == property.RightBinding.HasValue ? ParameterSemantics.Ref : property.LeftBinding.HasValue ? ParameterSemantics.Out : ParameterSemantics.In);
      }
      if (constructor != null)
      {
        // Constructor parameters take their semantics from the parameter itself, because no
        // explicit value is passed.
        foreach (ParameterDeclaration parameter in constructor.MemberSet)
        {
          PrintParameter(docs, parameter, null);
        }
      }
      if (method != null)
      {
        foreach (ParameterDeclaration parameter in method.MemberSet)
        {
          PrintParameter(docs, parameter, null);
        }
        // Only methods get return documentation; constructors do not.
        PrintReturnDocs(docs, method.Binding.Value);
      }
      Adoc.Write("****", false).NewLine(2);
      // Free-form documentation follows the sidebar only when it exists and is set.
      if (docs != null && !docs.IsUnset)
      {
        docs.Accept(this, null);
        Adoc.EnsureLineStart().NewLine(1);
      }
    }

    public void Visit(ClassSymbol3 node, object context)
    {
    }

    public void Visit(TypeReference node, object context)
    {
      // string and object link to built-in anchors, and an unresolved reference prints its raw
      // text instead of a link.
      if (node.SatisfiesConstraint(SymbolKind.String))
      {
        PrintBuiltinLink("string");
        return;
      }
      if (node.IsError)
      {
        Adoc.Write((string)node.Reference.Value, false);
        return;
      }
      if (node.MatchesType(WellKnownNames.ObjectName))
      {
        PrintBuiltinLink("object");
        return;
      }
      if (node.Elements.HasValue)
      {
        // For a generic type, writes an xref with an empty label, then its type arguments in angle
        // brackets, separated by comma and space, each written as a link.
        PrintTypeLinkStart(node.Reference.Definition.Primary);
        Adoc.Close();
        Adoc.OpenAngle();
        foreach (LookupResult element in node.Elements)
        {
          if (!ObjectTreeUtil.IsFirst(element))
          {
            Adoc.Comma(true).Space(true);
          }
          element.Accept(this, Link);
        }
        Adoc.Close();
        return;
      }
      {
        // For a non-generic type, links to the type's page; PrintTypeLabel writes label text only
        // for attribute types.
        DeclarationBase target = node.Reference.Definition;
        PrintTypeLinkStart(target);
        PrintTypeLabel(target);
        Adoc.Close();
      }
    }

    public void Visit(TypeArgument node, object context)
    {
      // Type arguments flagged IsLocalOf write nothing.
      if (node.IsLocalOf)
      {
        return;
      }
      node.Argument.Definition.Accept(this, Link);
    }

    public void Visit(NameSet node, object context)
    {
      throw NotExpected();
    }

    public void Visit(VisitableNode node, object context)
    {
    }

    public void Visit(BreakStatement node, object context)
    {
      Adoc.Write("not-empty", false);
    }

    public void Visit(ContinueStatement node, object context)
    {
      Adoc.Write("not-null", false);
    }

    public void Visit(EmptyNode4 node, object context)
    {
      Adoc.Write("null", false);
    }

    public void Visit(OverloadSet3 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(SingleChildNode node, object context)
    {
      // Writes a documentation section as one list item, passing whether it is last to
      // EndListItem.
      AdocHelper.CloseBlock();
      VisitAll<FilterNodeBase>(node.Child, Link);
      AdocHelper.EndListItem(ObjectTreeUtil.IsLast(node, null));
    }

    public void Visit(NamedItemNode node, object context)
    {
      // Writes the optional key first, then the item's documentation nodes.
      if (node.Key.HasValue)
      {
        node.Key.Value.Accept(this, null);
      }
      VisitAll<FilterNodeBase>(node.Child, Link);
    }

    public void Visit(Forwarder node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ReturnStatement2 node, object context)
    {
      Adoc.Write("pow2", false);
    }

    public void Visit(ThrowStatement2 node, object context)
    {
      Adoc.Write("pow2+1", false);
    }

    public void Visit(ValueNode2 node, object context)
    {
    }

    public void Visit(RealLiteralNode node, object context)
    {
      // IsDouble adds round-trip formatting to the invariant number style.
      Adoc.Write(TextBuilder.FormatDouble(node.Value.Data, !node.IsDouble.Data ? NumberStyle.Invariant : NumberStyle.Invariant | NumberStyle.RoundTrip), false);
    }

    public void Visit(SwitchSection node, object context)
    {
      throw NotExpected();
    }

    public void Visit(PairNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(SwitchNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(TypeLookupNode node, object context)
    {
      // A standalone see-also reference gets its own See also:: list item.
      AdocHelper.CloseBlock();
      Adoc.Write("See also::", false).NewLine(1);
      PrintSeeAlsoTarget(node.Lookup.Definition, node.RequiredOwner);
      AdocHelper.EndListItem(ObjectTreeUtil.IsLast(node, null));
    }

    public void Visit(TypeFilterNode node, object context)
    {
      // An inline see-also opens an inline block and writes only the target link.
      AdocHelper.StartBlock(BlockKind.Inline);
      PrintSeeAlsoTarget(node.TypeFilter.Definition, node.RequiredOwner);
    }

    public void Visit(Defaults node, object context)
    {
      // void is written as plain text, the other listed primitives link to api-reference.adoc
      // anchors, and any other kind writes nothing.
      switch (node.Kind.Data)
      {
        default:
          return;
        case PrimitiveKind.Void:
          Adoc.Write("void", false);
          return;
        case PrimitiveKind.Bool:
          PrintBuiltinLink("bool");
          return;
        case PrimitiveKind.Char:
          PrintBuiltinLink("char");
          return;
        case PrimitiveKind.Int8:
          PrintBuiltinLink("int8");
          return;
        case PrimitiveKind.Int16:
          PrintBuiltinLink("int16");
          return;
        case PrimitiveKind.Int32:
          PrintBuiltinLink("int32");
          return;
        case PrimitiveKind.Int64:
          PrintBuiltinLink("int64");
          return;
        case PrimitiveKind.Float32:
          PrintBuiltinLink("float32");
          return;
        case PrimitiveKind.Float64:
          PrintBuiltinLink("float64");
          return;
      }
    }

    public void Visit(Statement2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(StringLiteralNode node, object context)
    {
      string text = node.Text.Value;
      // A +++ inside the text would end the Asciidoc passthrough early, so it is reported, but the
      // text is still written.
      if (text.Contains("+++"))
      {
        Errors.Report(ConfigMessageFactory.Create("String literal contains '+++': " + node, ConfigMessageKind.Warning));
      }
      // Inside the passthrough, double quotes are doubled and spaces become &nbsp;, so a "b" is
      // written as "+++a&nbsp;""b""+++".
      Adoc.Open("\"+++", "+++\"").Write(text.Replace("\"", "\"\"").Replace(" ", "&nbsp;"), false).Close();
    }

    public void Visit(StructDeclaration node, object context)
    {
      // Structs skip base and derived types but otherwise follow the class section order.
      if (IsLinkRequest(context))
      {
        return;
      }
      PrintTypeHeader(node);
      PrintExtraContent(node);
      PrintDocumentation(node);
      PrintMembers(node);
    }

    public void Visit(LoopStatement node, object context)
    {
      throw NotExpected();
    }

    public void Visit(lv node, object context)
    {
      throw NotExpected();
    }

    public void Visit(QualifiedName node, object context)
    {
      throw NotExpected();
    }

    public void Visit(SingleTextNode node, object context)
    {
      AdocHelper.WriteFormattedText(node.Text.Value, EmphasisKind.None, BlockKind.Inline);
    }

    public void Visit(FilterNodeBase node, object context)
    {
    }

    public void Visit(TryNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ReturnNode node, object context)
    {
      throw NotExpected();
    }

    public void Visit(CaseLabel node, object context)
    {
      throw NotExpected();
    }

    public void Visit(AttributeSection node, object context)
    {
      throw NotExpected();
    }

    public void Visit(LookupResult node, object context)
    {
    }

    public void Visit(DeclarationBase node, object context)
    {
      // Only link requests write anything; well-known primitive names map to the Defaults nodes,
      // so they link to api-reference anchors instead of type pages.
      if (IsLinkRequest(context))
      {
        if (node.FullName == WellKnownNames.VoidName)
        {
          Visit(Defaults.Void, null);
          return;
        }
        if (node.FullName == WellKnownNames.BooleanType)
        {
          Visit(Defaults.Bool, null);
          return;
        }
        if (node.FullName == WellKnownNames.CharType)
        {
          Visit(Defaults.Char, null);
          return;
        }
        if (node.FullName == WellKnownNames.SByteType)
        {
          Visit(Defaults.SByte, null);
          return;
        }
        if (node.FullName == WellKnownNames.ShortType)
        {
          Visit(Defaults.Short, null);
          return;
        }
        if (node.FullName == WellKnownNames.IntType)
        {
          Visit(Defaults.Int, null);
          return;
        }
        if (node.FullName == WellKnownNames.LongType)
        {
          Visit(Defaults.Long, null);
          return;
        }
        if (node.FullName == WellKnownNames.FloatType)
        {
          Visit(Defaults.Float, null);
          return;
        }
        if (node.FullName == WellKnownNames.DoubleType)
        {
          Visit(Defaults.Double, null);
          return;
        }
        // Included types link to their own page.
        if (_isIncluded(node))
        {
          PrintTypeLinkStart(node);
          PrintTypeLabel(node);
          Adoc.Close();
          return;
        }
        // Excluded types are reported with the page name and written as italic plain full names
        // instead of links.
        Errors.Report(ConfigMessageFactory.Create(string.Format("Link to type excluded from API: {0} => {1}", CurrentName, node.FullName), ConfigMessageKind.Warning));
        Adoc.Open("_").Write((string)node.FullName, false).Close();
      }
    }

    public void Visit(NamespaceNode2 node, object context)
    {
      throw NotExpected();
    }

    public void Visit(IndexedExpression node, object context)
    {
      // Only the default index value is supported and is written as a leading -; any other value
      // throws before the target is written.
      if (node.Index.Data == default)
      {
        Adoc.Write("-", false);
      }
      else
      {
        throw new Exception(string.Format("Unknown operator: {0}", node.Index.Data));
      }
      node.Target.Value.Accept(this, null);
    }

    public void Visit(PropertyAccessor node, object context)
    {
      // Negate writes - and BitwiseNot writes ~ before the operand; other accessor kinds throw.
      switch (node.AccessorKind.Data)
      {
        case UnaryOperator.Negate:
          Adoc.Write("-", false);
          break;
        case UnaryOperator.BitwiseNot:
          Adoc.Write("~", false);
          break;
        default:
          throw new Exception(string.Format("Unsupported operator: {0}", node.AccessorKind.Data));
      }
      node.Value.Value.Accept(this, null);
    }

    public void Visit(EmptyTypeReference node, object context)
    {
      throw NotExpected();
    }

    public void Visit(TypeOperand node, object context)
    {
      throw NotExpected();
    }

    public void Visit(ParameterDeclaration node, object context)
    {
      Adoc.Write(node.Name.Value, false);
    }

    public void Visit(BlockContainer node, object context)
    {
      throw NotExpected();
    }

    public void Visit(DefaultNode node, object context)
    {
      // Consecutive default nodes collapse: a line break is written only when the writer is not
      // already at one.
      if (Adoc.AtLineBreak)
      {
        return;
      }
      AdocHelper.WriteLineBreak();
    }

    public void Visit(TextNode3 node, object context)
    {
      AdocHelper.WriteFormattedText(node.Text.Value, EmphasisKind.None, BlockKind.Inline);
    }

    protected override string GetPagePath(DeclarationBase type)
    {
      // The page path and WritePage's return value are both the normalized full name.
      return (string)type.FullName.Normalize();
    }

    protected override string WritePage(DeclarationBase type, [Borrowed] Base85Encoding output, FilePath path)
    {
      // Module and Adoc are page-scoped state that every Visit and Print method reads.
      Module = type;
      Adoc = new CodeWriter(output, 100, "  ", FormatOptions.None);
      try
      {
        Adoc.AutoWrap = true;
        try
        {
          // On failure, the output path and the type name are printed to the console before the
          // exception is rethrown unchanged.
          type.Accept(this, null);
        }
        catch (Exception)
        {
          Console.Out.WriteLine(path);
          Console.Out.WriteLine((string)type.FullName);
          throw;
        }
        // Flush runs only on success; the finally always disposes the writer and clears Module and
        // Adoc so later calls cannot touch a finished page.
        Adoc.Flush();
      }
      finally
      {
        Module = null;
        Adoc.Dispose();
        Adoc = null;
      }
      return (string)type.FullName.Normalize();
    }

    protected override string GetTitle(DeclarationBase type)
    {
      return type.Name.Value;
    }

    private string CurrentName
    {
      get
      {
        // Falls back to an empty string when the name is null; Module itself must be set, so this
        // works only during WritePage.
        return Module.Name.Value ?? "";
      }
    }

    #region Page writing

    private static string DecodeEntities(string text)
    {
      // &amp; is replaced last so escaped text decodes one level only: &amp;lt; becomes &lt;, not
      // <.
      return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&amp;", "&");
    }

    private static bool IsLinkRequest(object context)
    {
      // A string context counts as a link request and also supplies the label Visit(Symbol)
      // writes.
      return context == Link || context is string;
    }

    private static bool HasDistinctAccessors(Symbol member)
    {
      // True only for a property that is not its own root and whose getter or setter presence
      // differs from the root's, for example a get-only property whose root has both get and set.
      if (!(member is ValueNode2 property))
      {
        return false;
      }
      ValueNode2 root = (ValueNode2)property.Root;
      if (ReferenceEquals(property, root))
      {
        return false;
      }
      return property.LeftBinding.HasValue != root.LeftBinding.HasValue || property.RightBinding.HasValue != root.RightBinding.HasValue;
    }

    private static bool IsDefaultNode(ContextBase node)
    {
      return node is DefaultNode;
    }

    private static Exception NotExpected()
    {
      // Thrown by the Visit overloads for node kinds that never occur in documentation trees.
      return new Exception("not used by documentation");
    }

    // Groups the documented members of a type by region, each group sorted by name.
    private static IPairDeque<string, IIndexedList<Symbol>> PrepareMembers(DeclarationBase type)
    {
      // Region titles are keys compared ordinally, and each one maps to the list of members in
      // that region.
      IPairDeque<string, IIndexedList<Symbol>> map = new RankedTreeMap<string, IIndexedList<Symbol>>(StringUtil.OrdinalComparer, 12);
      foreach (ClassSymbol3 field in type.Fields)
      {
        // Every field goes into _sections[15], the Extensions region.
        string region = _sections[15];
        IIndexedList<Symbol> list;
        if ((list = map.GetValueOrDefault(region, null)) == null)
        {
          list = new ArrayList<Symbol>(12);
          map.SetValue(region, list);
        }
        list.Add(field);
      }
      foreach (Symbol member in type.FindMethods(null, true))
      {
        // Plain arguments and contained members are skipped.
        if (!ArgumentExtensions.IsPlainArgument(member) && !member.IsContained)
        {
          // && binds tighter than ||, so a member is kept when it is not protected, or when the
          // type is not sealed and the member is not exposed.
          if (!type.IsSealed && !member.IsExposed || !member.IsProtected)
          {
            // Of those, keeps only members declared directly on this type that are their own root,
            // plus properties whose accessors differ from their root's.
            if (ReferenceEquals(member.RequiredOwner, type) && ReferenceEquals(member.Root, member) || HasDistinctAccessors(member))
            {
              string region = GetRegion(member);
              IIndexedList<Symbol> list;
              if ((list = map.GetValueOrDefault(region, null)) == null)
              {
                list = new ArrayList<Symbol>(12);
                map.SetValue(region, list);
              }
              list.Add(member);
            }
          }
        }
      }
      // Each list is sorted by name with string.CompareTo through an index permutation and then
      // rewritten in place, so same-named overloads sit next to each other, which PrintMembers
      // needs to write one heading per name.
      foreach (IIndexedList<Symbol> list in map.SecondValues)
      {
        Symbol[] items = list.ToArray();
        int[] order = new int[list.Length];
        for (int i = 0; i < order.Length; i++)
        {
          order[i] = i;
        }
        ArrayUtil2<Symbol>.SortIndexes(items, order, (x, y) => x.Name.Value.CompareTo(y.Name.Value));
        for (int i = 0; i < list.Length; i++)
        {
          list.ReplaceAt(i, items[order[i]]);
        }
      }
      return map;
    }

    /// <summary>
    /// Only one AsciidocListWriter may be active at a time; entering twice or exiting without entering
    /// throws, so every EnterHelper must be paired with ExitHelper.
    /// </summary>
    private void EnterHelper()
    {
      if (AdocHelper != null)
      {
        throw new Exception("Bad AsciidocHelper usage.");
      }
      // The new list writer wraps the current page writer, so Adoc must already be set.
      AdocHelper = new AsciidocListWriter(Adoc);
    }

    private void ExitHelper()
    {
      if (AdocHelper == null)
      {
        throw new Exception("Bad AsciidocHelper usage.");
      }
      // Block state is reset before the writer is dropped.
      AdocHelper.ResetBlockState();
      AdocHelper = null;
    }

    private void VisitAll<T>(IEnumerable<T> nodes, object context = null) where T : DeferredMember
    {
      foreach (T node in nodes)
      {
        node.Accept(this, context);
      }
    }

    private void PrintAttributes(ItemList<AttributedSymbol> attributes)
    {
      // Sorts a copy by AttributeTable value, leaving the member's attribute list as it was.
      List<AttributedSymbol> sorted = new List<AttributedSymbol>(attributes);
      sorted.Sort((x, y) => x.AttributeTable.Value.CompareTo(y.AttributeTable.Value));
      bool first = true;
      foreach (AttributedSymbol attribute in sorted)
      {
        DeclarationBase type = attribute.AttributeTable.TargetOrNull;
        // Unresolved and excluded attribute types are skipped.
        if (type != null && _isIncluded(type))
        {
          if (!first)
          {
            Adoc.Space(true);
          }
          first = false;
          Adoc.Open("`[", "]`");
          type.Accept(this, Link);
          Adoc.Close();
        }
      }
      // A hard line break ( +) ends the attribute line only when at least one attribute was
      // written.
      if (!first)
      {
        Adoc.Space(true).Write("+", false).NewLine(1);
      }
    }

    private void PrintTypeLabel(DeclarationBase type)
    {
      string name = type.Name.Value;
      // Attribute types drop their Attribute suffix (9 characters), so ObsoleteAttribute becomes
      // Obsolete; any other type writes no label text.
      if (type.IsDerivedFrom(WellKnownNames.AttributeType) && name.EndsWith("Attribute"))
      {
        Adoc.Write(name.Substring(0, name.Length - 9), false);
      }
    }

    private void PrintBuiltinLink(string name)
    {
      // For example, int32 gives xref:api-reference.adoc#int32[int32].
      Adoc.Write("xref:api-reference.adoc#", false).Write(name, false).OpenBracket().Write(name, false).Close();
    }

    private void PrintBaseTypes(TypeSymbol2 type)
    {
      bool first = true;
      foreach (TypeReference baseType in type.BaseTypes)
      {
        // object is never listed as a base; the first base opens a Derived from:: item, and each
        // later one follows a hard line break.
        if (!baseType.MatchesType(WellKnownNames.ObjectName))
        {
          if (first)
          {
            Adoc.Write("Derived from:: ", false).NewLine(1);
          }
          else
          {
            Adoc.Write(" +", false).NewLine(1);
          }
          first = false;
          baseType.Accept(this, Link);
          Adoc.Space(true);
          // Only the base type's abstract and sealed flags are shown, as superscript.
          PrintModifiers(baseType.Reference.Definition.Modifiers.Data & (Modifiers.Abstract | Modifiers.Sealed), "^");
        }
      }
      if (!first)
      {
        Adoc.NewLine(2);
      }
    }

    private void PrintSeeAlsoTarget(DeferredMember target, DeclarationBase owner)
    {
      if (target is Symbol symbol)
      {
        // The label is the member name alone when the target's root belongs to the owner passed
        // in, or for properties with differing accessors; otherwise the Link sentinel gives
        // Owner.Name.
        bool shortName = ReferenceEquals(owner, symbol.Root.RequiredOwner) || HasDistinctAccessors(symbol);
        symbol.Accept(this, shortName ? symbol.Name.Value : Link);
        return;
      }
      target.Accept(this, Link);
    }

    private void PrintDocumentation(DeclarationBase type)
    {
      if (type.ImplementsList.HasValue && !type.ImplementsList.Value.IsUnset)
      {
        type.ImplementsList.Value.Accept(this, null);
      }
    }

    private void PrintDerivedTypes(TypeSymbol2 type)
    {
      // Derived types are read from the primary declaration.
      type = (TypeSymbol2)type.Primary;
      bool first = true;
      foreach (TypeSymbol2 nested in type.NestedTypes)
      {
        if (_isIncluded(nested))
        {
          if (first)
          {
            Adoc.Write("Extended by:: ", false).NewLine(1);
          }
          else
          {
            Adoc.Write(" +", false).NewLine(1);
          }
          first = false;
          nested.Accept(this, Link);
          Adoc.Space(true);
          PrintModifiers(nested.Modifiers.Data & (Modifiers.Abstract | Modifiers.Sealed), "^");
        }
      }
      if (!first)
      {
        Adoc.NewLine(2);
      }
    }

    private void PrintTypeHeader(DeclarationBase type)
    {
      // Page header: a level-1 title, a Description section, then a sidebar with attributes,
      // modifiers, the type kind and the full name.
      Context fullName = type.FullName.Normalize();
      Adoc.Write("= ", false).Write(type.Name.Value, false).NewLine(2);
      Adoc.Write("== Description", false).NewLine(2);
      Adoc.Write("****", false).NewLine(2);
      PrintAttributes(type.Attributes);
      // Only the abstract, sealed and static flags are shown for types.
      PrintModifiers(type.Modifiers.Data & (Modifiers.Abstract | Modifiers.Sealed | Modifiers.Static), "`");
      Adoc.Open("`");
      if (type is OverloadSet2)
      {
        Adoc.Write("enum", false);
      }
      else if (type is ClassSymbol2)
      {
        Adoc.Write("class", false);
      }
      else if (type is StructDeclaration)
      {
        Adoc.Write("struct", false);
      }
      else if (type is AnnotatedNode)
      {
        Adoc.Write("interface", false);
      }
      else if (type is TypeSymbol3)
      {
        Adoc.Write("delegate", false);
      }
      else
      {
        // An unknown declaration kind is only reported, and the kind slot stays empty.
        Errors.Report(ConfigMessageFactory.Create(string.Format("Unknown type declaration: {0}", type), ConfigMessageKind.Warning));
      }
      Adoc.Close().Space(true);
      Adoc.Open("`*", "*`").Write((string)fullName, false).Close();
      foreach (NamespaceNode2 generic in type.ChildNodes)
      {
        Adoc.Space(true);
        // Each generic parameter is written as -> `<**T**>` with variance and constraint marks; a
        // hard line break comes first when there are several parameters or this one has a
        // constraint type.
        if (type.ChildNodes.Count > 1 || generic.Dictionary.HasValue)
        {
          Adoc.Write("+", false).NewLine(1);
        }
        Adoc.Write("->", false).Space(true);
        Adoc.Open("`").OpenAngle().Open("**").Write(generic.Label.Value, false).Close();
        Variance variance = generic.Entries.Data;
        if (variance == Variance.Covariant)
        {
          Adoc.Write("&nbsp;^out^", false);
        }
        else if (variance == Variance.Contravariant)
        {
          Adoc.Write("&nbsp;^in^", false);
        }
        switch (generic.Kind.Data)
        {
          case ConstraintKind.Reference:
            Adoc.Write("&nbsp;^ref^", false);
            break;
          case ConstraintKind.Value:
            Adoc.Write("&nbsp;^val^", false);
            break;
        }
        if (generic.Dictionary.HasValue)
        {
          Adoc.Write("&nbsp;", false).Colon().Write("&nbsp;", false);
          generic.Dictionary.Value.Accept(this, Link);
        }
        Adoc.Close().Close();
      }
      Adoc.NewLine(2);
      // Delegate signatures also list their parameters and return documentation inside the
      // sidebar.
      FilterGroupNode docs = type.ImplementsList.ValueOrNull;
      TypeSymbol3 signature = type as TypeSymbol3;
      if (signature != null)
      {
        foreach (ParameterDeclaration parameter in signature.modifiers)
        {
          PrintParameter(docs, parameter, null);
        }
        PrintReturnDocs(docs, signature.LookupMap.Value);
        Adoc.NewLine(2);
      }
      Adoc.Write("****", false).NewLine(2);
    }

    private void PrintTypeLinkStart(DeclarationBase type)
    {
      // Always links to the primary declaration's page and leaves the label bracket open for the
      // caller to close.
      Adoc.Write("xref:api/", false).Write((string)type.Primary.FullName.Normalize(), false).Write(".adoc", false).OpenBracket();
    }

    private void PrintMembers(DeclarationBase type)
    {
      IPairDeque<string, IIndexedList<Symbol>> regions = PrepareMembers(type);
      string lastSection, lastName;
      lastSection = lastName = "";
      // Regions are walked in _sections order, so the page order is fixed, and Remove takes each
      // handled region out of the map.
      for (int i = 0; i < _sections.Length; i++)
      {
        string section = _sections[i];
        IIndexedList<Symbol> members = regions.Remove(section, null);
        if (members != null)
        {
          if (section != lastSection)
          {
            lastSection = section;
            lastName = "";
            Adoc.Write("== ", false).Write(section, false).NewLine(2);
          }
          for (int j = 0; j < members.Length; j++)
          {
            Symbol member = members.GetAt(j);
            try
            {
              string name = member.Name.Value;
              // A new name starts a heading: an anchor of the form name-suffix, a highlighted
              // level-3 title, and an overload count when there is more than one.
              if (name != lastName)
              {
                lastName = name;
                Adoc.Open("[#", "]").Write(name, false).Write("-", false).Write(_regions[i], false).Close().NewLine(1);
                string title;
                if (member is ClassSymbol3 method && method.HasName)
                {
                  title = "operator " + method.FullName.Value;
                }
                else if (member is ValueNode2 property && property.HasValue)
                {
                  title = "operator []";
                }
                else
                {
                  title = name;
                }
                Adoc.Write("=== ", false);
                Adoc.Open("#").Write(title, false).Close().NewLine(2);
                if (member.Range.Count > 1)
                {
                  // Three overloads give *~3&nbsp;overloads~*, bold subscript text.
                  Adoc.Write("*~", false).Write(member.Range.Count.ToString(), false).Write("&nbsp;overloads~*", false).NewLine(2);
                }
              }
              // Every member is preceded by a thematic break; overloads also get a numbered anchor
              // such as name-method-pub-2, which Visit(Symbol) links to.
              Adoc.Write("'''", false).NewLine(2);
              if (member.Range.Count > 1)
              {
                Adoc.Open("[#", "]").Write(name, false).Write("-", false).Write(_regions[i], false).Write("-", false).Write((member.Range.Index + 1).ToString(), false).Close().NewLine(1);
              }
              // The page type is passed as context; it is neither the sentinel nor a string, so
              // the member renders in full.
              member.Accept(this, type);
            }
            catch (Exception)
            {
              Console.Out.WriteLine((string)member.DeclaredType);
              throw;
            }
          }
        }
      }
      // Regions returned by GetRegion that are not in _sections stay in the map and are reported
      // here.
      if (regions.Length > 0)
      {
        foreach (string region in regions.FirstKeys)
        {
          Errors.Report(ConfigMessageFactory.Create(string.Format("Unprocessed region {0} in: {1}", region, type.FullName), ConfigMessageKind.Warning));
        }
      }
    }

    private void PrintMemberModifiers(Symbol member)
    {
      Modifiers modifiers = member.Modifiers.Data;
      // Top-level members and enum values are shown as public; internal, new and volatile are
      // masked out.
      if (member.IsTopLevel || member is ConstantExpression)
      {
        modifiers |= Modifiers.Public;
      }
      PrintModifiers(modifiers & (Modifiers.Public | Modifiers.Protected | Modifiers.Abstract | Modifiers.Virtual | Modifiers.Override | Modifiers.Sealed | Modifiers.Static | Modifiers.Readonly), "`");
    }

    private void PrintModifiers(Modifiers modifiers, string delimiter = "`")
    {
      foreach (Modifiers modifier in _modifiers)
      {
        if ((modifiers & modifier) != 0)
        {
          // Each set flag is written as its lowercase enum name inside the delimiter and followed
          // by a space, for example `public` `static` .
          Adoc.Open(delimiter).Write(modifier.ToString().ToLower(), false).Close().Space(true);
        }
      }
    }

    private void PrintParameter(FilterGroupNode docs, ParameterDeclaration parameter, ParameterSemantics? semantics = null)
    {
      // This-parameters are skipped.
      if (parameter.ParameterKind.Data == ParameterMode.This)
      {
        return;
      }
      Adoc.Write(parameter.Name.Value, false);
      // Semantics appear only for parameters of a ClassSymbol3, and an explicit value takes
      // precedence over the parameter's own kind.
      if (parameter.Parent is ClassSymbol3)
      {
        Adoc.Write("&nbsp;", false);
        if (!semantics.HasValue)
        {
          PrintParameterSemantics(parameter);
        }
        else
        {
          PrintSemantics(semantics.Value);
        }
      }
      Adoc.Space(true).Colon().Space(true);
      parameter.Type.Value.Accept(this, Link);
      // Accessor-bound parameters that carry BorrowedAttribute get a superscript own mark.
      if (parameter.IsAccessorBound && AnnotationExtensions.HasAnnotation<BorrowedAttribute>(parameter))
      {
        Adoc.Space(true).Write("^own^", false).Space(true);
      }
      // A default value is written after =.
      if (parameter.Modifiers.HasValue)
      {
        Adoc.Space(true).Write("=", false).Space(true);
        parameter.Modifiers.Value.Accept(this, null);
      }
      Adoc.Write("::", false).NewLine(1);
      // The parameter's documentation is the named item that matches its name; without one, a //
      // comment line is written as the item body.
      NamedItemNode item = docs?.FindNamedItem(parameter.Name.Value);
      if (item != null)
      {
        EnterHelper();
        item.Accept(this, null);
        ExitHelper();
      }
      else
      {
        Adoc.Write("//", false).NewLine(1);
      }
      Adoc.NewLine(2);
    }

    private void PrintReturnDocs(FilterGroupNode docs, LookupResult returnType)
    {
      // Void returns write nothing; otherwise the line is returns -> Type:: followed by the pair's
      // second nodes or a // line.
      if (!returnType.IsPrimitive(PrimitiveKind.Void))
      {
        Adoc.Write("returns", false).Space(true).Write("->", false).Space(true);
        returnType.Accept(this, Link);
        Adoc.Write("::", false).NewLine(1);
        if (docs != null && docs.Pair.HasValue)
        {
          PairNode pair = docs.Pair.Value;
          EnterHelper();
          VisitAll<FilterNodeBase>(pair.Second, null);
          ExitHelper();
        }
        else
        {
          Adoc.Write("//", false).NewLine(1);
        }
        Adoc.NewLine(2);
      }
    }

    private void PrintSemantics(ParameterSemantics semantics)
    {
      switch (semantics)
      {
        case ParameterSemantics.In:
          Adoc.Write("^in^", false);
          return;
        case ParameterSemantics.Out:
          Adoc.Write("^out^", false);
          return;
        case ParameterSemantics.Ref:
          Adoc.Write("^ref^", false);
          return;
        default:
          throw new Exception(string.Format("Unknown semantic: {0}", semantics));
      }
    }

    private void PrintExtraContent(DeclarationBase type)
    {
      _extraContent?.Invoke(type.FullName, Adoc);
    }

    private void PrintParameterSemantics(ParameterDeclaration parameter)
    {
      // A parameter with a default value is marked opt; otherwise its ParameterKind is cast to
      // ParameterSemantics, and any value PrintSemantics does not handle throws.
      if (parameter.Modifiers.HasValue)
      {
        Adoc.Write("^opt^", false);
        return;
      }
      PrintSemantics((ParameterSemantics)parameter.ParameterKind.Data);
    }

    #endregion
}
