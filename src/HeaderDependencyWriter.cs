/*
 * Works out which C++ forward declarations, #include lines and using lines a generated header and
 * its definition file need for one declaration. DependencyCollector walks the declaration's code
 * model once. As it goes it sorts each referenced type by the state it was reached with: types
 * needing a full definition, types that only need a forward declaration, and types whose headers
 * the definition file includes. HeaderDependencyWriter copies those sets into arrays when it is
 * built and formats them through CodeExtensions.WriteSortedItems. WriterCache keeps one writer per
 * declaration FullName, so the recursive passes can read other declarations' sets without walking
 * them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

sealed partial class HeaderDependencyWriter
{
    /// <summary>
    /// Referenced types that only need a forward declaration: the collector's dependencies plus its
    /// forward types, minus this declaration and minus every required type.
    /// </summary>
    readonly DeclarationBase[] dependencies;
    /// <summary>
    /// Copied from the collector, where it is the OR of the forward-type results for the
    /// declaration and each of its partials.
    /// </summary>
    readonly bool hasTemplateDependency;
    readonly DeclarationBase[] forwardTypes;
    readonly string basePath;
    /// <summary>
    /// Types whose complete definition must be included before this header. Other writers read this
    /// array through the cache in CollectRequired and SortByDependency.
    /// </summary>
    readonly DeclarationBase[] requiredTypes;
    /// <summary>
    /// Headers the definition file includes. Required types are removed from it, but the
    /// declaration's primary and every required type with children are added back.
    /// </summary>
    readonly DeclarationBase[] includedTypes;
    readonly NameProvider names;
    /// <summary>
    /// Namespaces of the required OverloadSet2 types, without the declaration's own namespace.
    /// </summary>
    readonly Context[] requiredNamespaces;
    /// <summary>
    /// Namespaces of the included OverloadSet2 types, with the declaration's own namespace added.
    /// </summary>
    readonly Context[] includedNamespaces;
    readonly DeclarationBase type;

    /// <summary>
    /// The collector runs inside the constructor, so building a writer walks the whole declaration.
    /// WriterCache exists so this happens once per FullName.
    /// </summary>
    public HeaderDependencyWriter(DeclarationBase declaration, string path, NameProvider nameProvider)
    {
        type = declaration;
        basePath = path;
        names = nameProvider;
        var collector = new DependencyCollector(declaration);
        dependencies = collector.Dependencies.ToArray();
        forwardTypes = collector.ForwardTypes.ToArray();
        hasTemplateDependency = collector.HasTemplateDependency;
        requiredTypes = collector.RequiredTypes.ToArray();
        includedTypes = collector.IncludedTypes.ToArray();
        requiredNamespaces = collector.RequiredNamespaces.ToArray();
        includedNamespaces = collector.IncludedNamespaces.ToArray();
    }

    /// <summary>
    /// Skips every type already reachable through the chain of required includes, because including
    /// those headers already declares them. Example: A requires B and B requires C; with A's
    /// dependencies {C, D}, only D is forward declared.
    /// </summary>
    public void EmitForwardDeclarations(SourceWriter writer, bool compact, WriterCache cache)
    {
        // CollectRequired puts the declaration itself into this buffer first, so it is never
        // forward declared in its own header.
        var excluded = new KeyBuffer<DeclarationBase>(12);
        CollectRequired(cache, type, excluded);
        // Forward declarations are ordered by name; the compact flag only chooses the formatter
        // with fewer spaces.
        CodeExtensions.WriteSortedItems<DeclarationBase, DeclarationBase>(writer, "Forward declare referenced types.", type, dependencies.Where(dependency => !excluded.Contains(dependency)), CodeExtensions.CompareByName, compact ? new ItemFormatter<DeclarationBase>(FormatCompactForwardDeclaration) : new ItemFormatter<DeclarationBase>(FormatForwardDeclaration), null, true);
    }
    public void EmitRequiredTypeIncludes(SourceWriter writer, bool compact, WriterCache cache)
    {
        // Required includes are passed with a null comparer and in SortByDependency order, so a
        // header is written before the headers that use it.
        CodeExtensions.WriteSortedItems<DeclarationBase, DeclarationBase>(writer, compact ? null : "Include required types.", null, SortByDependency(requiredTypes, cache), null, new ItemFormatter<DeclarationBase>(FormatRequiredInclude), null, false);
    }
    public void EmitFriendIncludes(SourceWriter writer, bool compact, WriterCache cache)
    {
        // The Prepend calls run in reverse, so the sequence is: the declaration's own header, then
        // null, then the sorted included types. The declaration is filtered out of the sorted part
        // so its header is not written twice.
        CodeExtensions.WriteSortedItems<DeclarationBase, DeclarationBase>(writer, compact ? null : "Include required types.", null, SortByDependency(includedTypes, cache).Where(included => included != type).Prepend(null).Prepend(type), null, new ItemFormatter<DeclarationBase>(FormatFriendInclude), null, false);
    }
    public void WriteDeclarationUsings(SourceWriter writer, bool compact)
    {
        // Declaration usings cover required namespaces and types from the required and
        // forward-declared sets. Definition usings (below) cover included namespaces with the
        // required and included types.
        this.WriteUsings(writer, false, requiredNamespaces, compact, requiredTypes, dependencies);
    }
    public void WriteDefinitionUsings(SourceWriter writer, bool compact)
    {
        this.WriteUsings(writer, false, includedNamespaces, compact, requiredTypes, includedTypes);
    }
    /// <summary>
    /// Depth-first transitive closure over requiredTypes, reading each type's writer from the
    /// cache. Add returning false for a key already present stops the walk, so cycles between
    /// declarations end.
    /// </summary>
    static void CollectRequired(WriterCache cache, DeclarationBase current, KeyBuffer<DeclarationBase> visited)
    {
        if (!visited.Add(current))
            return;
        foreach (var required in cache.GetOrCreateWriter(current).requiredTypes)
        {
            CollectRequired(cache, required, visited);
        }
    }
    /// <summary>
    /// Orders types so that each comes after the types in the same list that it depends on or
    /// requires. Edges point from the dependency to the dependent. Example: types [A, B], where B's
    /// writer lists A, gives A, null, B, null. Nodes that TakeReady never releases are appended at
    /// the end by TakeRemaining.
    /// </summary>
    static IEnumerable<DeclarationBase> SortByDependency(DeclarationBase[] types, WriterCache cache)
    {
        var graph = new DependencyGraph<DeclarationBase>(null);
        foreach (var current in types)
        {
            graph.AddNode(current);
            var writer = cache.GetOrCreateWriter(current);
            foreach (var dependency in writer.dependencies.Concat(writer.requiredTypes))
            {
                // Only dependencies inside this list become edges; a dependency outside it would
                // never become ready and would hold back its dependent.
                if (Array.IndexOf(types, dependency) >= 0)
                {
                    graph.AddEdge(dependency, current);
                }
            }
        }
        var sorted = new ArrayList<DeclarationBase>(12);
        // Each batch of ready nodes is appended, then a null marker, until TakeReady yields
        // nothing more.
        while (sorted.AddRange(graph.TakeReady(new Comparison2<DeclarationBase>(CodeExtensions.IsManagedType)), 0, -1))
        {
            sorted.Add(null);
        }
        sorted.AddRange(graph.TakeRemaining(new Comparison2<DeclarationBase>(CodeExtensions.IsManagedType)), 0, -1);
        return sorted.ToArray();
    }
    /// <summary>
    /// Flattens all groups, drops members marked special and members whose namespace already has a
    /// using namespace line, then removes duplicates across groups.
    /// </summary>
    static IEnumerable<DeclarationBase> SelectForeignTypes(IEnumerable<Context> namespaces, params IEnumerable<DeclarationBase>[] groups)
    {
        return groups.SelectMany(group => group, (group, member) => new { Group = group, Member = member }).Where(pair => pair.Member.IsMarkedSpecial == false && !namespaces.Contains(pair.Member.ContainingType.Namespace.Value)).Select(pair => pair.Member).Distinct();
    }
    /// <summary>
    /// Example: segments Foo and Bar give "using namespace Foo::Bar;".
    /// </summary>
    static string FormatNamespaceUsing(Context ns)
    {
        return $"using namespace {ns.GetSegments().JoinWith("::")};";
    }
    /// <summary>
    /// Example: a struct named Pair with two child nodes in namespace Foo::Bar gives "namespace Foo
    /// { namespace Bar { template&lt;class, class&gt; struct Pair; } }".
    /// </summary>
    string FormatForwardDeclaration(DeclarationBase target)
    {
        var builder = new StringBuilder(64);
        builder.Append("namespace ");
        // Joining the segments opens one namespace per segment, together with the leading
        // "namespace " and the " { " that follows.
        builder.Append(target.ContainingType.Namespace.Value.GetSegments().JoinWith(" { namespace "));
        builder.Append(" { ");
        if (target.ChildNodes.IsEmpty == false)
        {
            builder.Append("template<");
            // Writes one unnamed "class" parameter for each child node of the target.
            for (var index = 0; index < target.ChildNodes.Count; ++index)
            {
                if (index > 0)
                {
                    builder.Append(", ");
                }
                builder.Append("class");
            }
            if (builder[builder.Length - 1] == '>')
            {
                builder.Append(" ");
            }
            builder.Append("> ");
        }
        builder.Append(target is StructDeclaration ? "struct " : "class ");
        builder.Append(names.GetTypeName(target, false));
        builder.Append(";");
        // Closes one brace per namespace segment, matching the braces opened above.
        for (var index = 0; index < target.ContainingType.Namespace.Value.SegmentCount; ++index)
        {
            builder.Append(" }");
        }
        return builder.ToString();
    }
    /// <summary>
    /// Same structure as FormatForwardDeclaration with no optional spaces, for example "namespace
    /// Foo{namespace Bar{template&lt;class,class&gt;struct Pair;}}".
    /// </summary>
    string FormatCompactForwardDeclaration(DeclarationBase target)
    {
        var builder = new StringBuilder(64);
        builder.Append("namespace ");
        builder.Append(target.ContainingType.Namespace.Value.GetSegments().JoinWith("{namespace "));
        builder.Append("{");
        if (target.ChildNodes.IsEmpty == false)
        {
            builder.Append("template<");
            for (var index = 0; index < target.ChildNodes.Count; ++index)
            {
                if (index > 0)
                {
                    builder.Append(",");
                }
                builder.Append("class");
            }
            if (builder[builder.Length - 1] == '>')
            {
                builder.Append(" ");
            }
            builder.Append(">");
        }
        builder.Append(target is StructDeclaration ? "struct " : "class ");
        builder.Append(names.GetTypeName(target, false));
        builder.Append(";");
        for (var index = 0; index < target.ContainingType.Namespace.Value.SegmentCount; ++index)
        {
            builder.Append("}");
        }
        return builder.ToString();
    }
    /// <summary>
    /// Example: a two-child class gives "template&lt;class, class&gt; friend class Ns::Name;",
    /// using the normalized qualified name joined with "::".
    /// </summary>
    string FormatFriendDeclaration(DeclarationBase target)
    {
        var builder = new CharArrayBuilder(32);
        if (target.ChildNodes.IsEmpty == false)
        {
            builder.Append("template<");
            for (var index = 0; index < target.ChildNodes.Count; ++index)
            {
                if (index > 0)
                {
                    builder.Append(", ");
                }
                builder.Append("class");
            }
            builder.Append("> ");
        }
        builder.Append("friend ");
        builder.Append(target is StructDeclaration ? "struct " : "class ");
        builder.Append(TypeNames.GetQualifiedName(names, target).Normalize().JoinWith("::"));
        builder.Append(";");
        return builder.ToString();
    }
    /// <summary>
    /// Uses ".hpp" only when all of these hold: this declaration has no children, the target has
    /// children and matches ElementFilter, this declaration is a TypeSymbol2, and one of its
    /// properties has the target as Primary. Internal targets go under "__internals__" when the
    /// name provider uses that folder.
    /// </summary>
    string FormatRequiredInclude(DeclarationBase target)
    {
        var useTemplateHeader = type.HasChildren == false && target.HasChildren == true && ElementFilter.Matches(target) && type is TypeSymbol2 && type.Properties.Any(property => property.Primary == target);
        var useInternals = names.UsesInternalsFolder && InternalsHelper.IsInternal(target);
        // Example: include directory "gen" for an internal target named Map gives #include
        // "gen/__internals__/Map.h".
        return $"#include \"{this.GetIncludeDirectory(target)}{(useInternals ? "/__internals__" : "")}/{names.GetTypeName(target, false)}.{(useTemplateHeader ? "hpp" : "h")}\"";
    }
    string FormatFriendInclude(DeclarationBase target)
    {
        // The declaration's own header is always ".h"; other targets with children that match
        // ElementFilter get ".hpp".
        var useTemplateHeader = target.HasChildren && ElementFilter.Matches(target) && target != type;
        var useInternals = names.UsesInternalsFolder && InternalsHelper.IsInternal(target);
        return $"#include \"{this.GetIncludeDirectory(target)}{(useInternals ? "/__internals__" : "")}/{names.GetTypeName(target, false)}.{(useTemplateHeader ? "hpp" : "h")}\"";
    }
    /// <summary>
    /// Example: qualified segments A, B and Name give "using A::B::Name;".
    /// </summary>
    string FormatTypeUsing(DeclarationBase target)
    {
        return $"using {TypeNames.GetQualifiedName(names, target).Normalize().JoinWith("::")};";
    }

    void WriteUsings(SourceWriter writer, bool skipOwner, IEnumerable<Context> namespaces, bool compact, params IEnumerable<DeclarationBase>[] groups)
    {
        // Types in the declaration's own namespace are dropped here as well, since they need no
        // using line inside that namespace.
        var foreignTypes = SelectForeignTypes(namespaces, groups).Where(foreign => foreign.ContainingType.Namespace.Value != type.ContainingType.Namespace.Value);
        var owner = skipOwner ? null : type;
        var ownerNamespace = skipOwner ? null : type.ContainingType.Namespace.Value.Normalize();
        // Namespace usings are ordered with CompareKinds and deduplicated with AreEqualKinds; type
        // usings follow and are ordered by name.
        CodeExtensions.WriteSortedItems<Context, Context>(writer, compact ? null : "Use referenced namespaces.", ownerNamespace, namespaces, CodeExtensions.CompareKinds, new ItemFormatter<Context>(FormatNamespaceUsing), CodeExtensions.AreEqualKinds, true);
        CodeExtensions.WriteSortedItems<DeclarationBase, DeclarationBase>(writer, compact ? null : "Use referenced types.", owner, foreignTypes, CodeExtensions.CompareByName, new ItemFormatter<DeclarationBase>(FormatTypeUsing), null, true);
    }
}

sealed partial class WriterCache
{
    /// <summary>
    /// Keyed by FullName, so declarations sharing a FullName also share one writer and its sets.
    /// </summary>
    readonly ConfigHashMap<Context, HeaderDependencyWriter> writers;
    readonly string basePath;
    readonly NameProvider names;

    public WriterCache(string path, NameProvider nameProvider)
    {
        basePath = path;
        names = nameProvider;
        writers = new ConfigHashMap<Context, HeaderDependencyWriter>(12);
    }

    /// <summary>
    /// Returns the cached writer, or builds one and stores it before returning. A writer built here
    /// may itself call back into the cache later for the types it requires.
    /// </summary>
    public HeaderDependencyWriter GetOrCreateWriter(DeclarationBase declaration)
    {
        HeaderDependencyWriter writer;
        // null serves as the "not cached yet" value from GetValueOrDefault.
        if ((writer = writers.GetValueOrDefault(declaration.FullName, null)) != null)
        {
            return writer;
        }
        writer = new HeaderDependencyWriter(declaration, basePath, names);
        writers.Set(declaration.FullName, writer);
        return writer;
    }
}

sealed partial class DependencyCollector : CodeModelVisitor
{
    /// <summary>
    /// Types referenced in a way where a forward declaration is enough; null when skipDependencies
    /// is set.
    /// </summary>
    readonly KeyBuffer<DeclarationBase> dependencies;
    readonly bool hasTemplateDependency;
    readonly KeyBuffer<DeclarationBase> forwardTypes;
    /// <summary>
    /// Types needing a complete definition; always created, so RequiredTypes never needs the empty
    /// fallback the other getters use.
    /// </summary>
    readonly KeyBuffer<DeclarationBase> requiredTypes;
    /// <summary>
    /// Headers the definition file must include; null when skipDependencies is set, which is why
    /// visits use ?. on it.
    /// </summary>
    readonly KeyBuffer<DeclarationBase> includedTypes;
    readonly KeyBuffer<Context> requiredNamespaces;
    readonly KeyBuffer<Context> includedNamespaces;
    /// <summary>
    /// Visit state set by ScanOwnerScopes. Under it, Visit(TypeReference) only adds to
    /// includedTypes, and skips that too for a public owner with a non-public target.
    /// </summary>
    static readonly object MemberScope = new object();
    /// <summary>
    /// Visit state meaning a reference suffices. Visit(TypeReference) promotes enums and structs to
    /// ByDefinition and sends class-like targets to dependencies or requiredTypes.
    /// </summary>
    static readonly object ByReference = new object();
    /// <summary>
    /// Visit state meaning the target must be complete; Visit(TypeReference) and
    /// Visit(NamedReference) add the target to requiredTypes.
    /// </summary>
    static readonly object ByDefinition = new object();

    /// <summary>
    /// With skipDependencies these fields stay null, as do the namespace and forward sets. The
    /// getters then hand out a fresh empty buffer on each call.
    /// </summary>
    public ISequence<DeclarationBase> Dependencies => dependencies ?? new KeyBuffer<DeclarationBase>(12);
    public bool HasTemplateDependency => hasTemplateDependency;
    public ISequence<DeclarationBase> ForwardTypes => forwardTypes ?? new KeyBuffer<DeclarationBase>(12);
    public ISequence<DeclarationBase> RequiredTypes => requiredTypes;
    public ISequence<DeclarationBase> IncludedTypes => includedTypes ?? new KeyBuffer<DeclarationBase>(12);
    public ISequence<Context> RequiredNamespaces => requiredNamespaces ?? new KeyBuffer<Context>(12);
    public ISequence<Context> IncludedNamespaces => includedNamespaces ?? new KeyBuffer<Context>(12);

    /// <summary>
    /// The order of the passes matters: visit, filter required, then shape the other sets against
    /// the final required set. If the steps were reordered, a type could be both forward declared
    /// and included.
    /// </summary>
    public DependencyCollector(DeclarationBase declaration, bool skipDependencies = false)
    {
        requiredTypes = new KeyBuffer<DeclarationBase>(12);
        dependencies = skipDependencies ? null : new KeyBuffer<DeclarationBase>(12);
        includedTypes = skipDependencies ? null : new KeyBuffer<DeclarationBase>(12);

        declaration.Accept(this, null);
        // Drops types under "::System." and types whose methods are all flagged, then removes the
        // declaration itself.
        requiredTypes.RemoveWhere(new Filter<DeclarationBase>(IsExcludedType));
        requiredTypes.Remove(declaration);
        if (dependencies != null && includedTypes != null)
        {
            dependencies.RemoveWhere(new Filter<DeclarationBase>(IsExcludedType));
            includedTypes.RemoveWhere(new Filter<DeclarationBase>(IsExcludedType));
            // Required types are removed before the ones with children are added back, so required
            // types with children end up in both sets.
            includedTypes.RemoveRange(requiredTypes);
            includedTypes.Add(declaration.Primary);
            includedTypes.AddRange(requiredTypes.Where(required => required.HasChildren));
            requiredNamespaces = CollectNamespaces(requiredTypes);
            // The own namespace is removed from the required set but added to the included set.
            requiredNamespaces.Remove(declaration.ContainingType.Namespace.Value);
            includedNamespaces = CollectNamespaces(includedTypes);
            includedNamespaces.Add(declaration.ContainingType.Namespace.Value);
            forwardTypes = new KeyBuffer<DeclarationBase>(12);
            // Forward types are gathered from the declaration and each of its partials into one
            // buffer.
            hasTemplateDependency = CollectForwardTypes(declaration, forwardTypes);
            foreach (var part in declaration.Partials)
            {
                hasTemplateDependency |= CollectForwardTypes(part, forwardTypes);
            }
            // Merged first, then pruned, so a forward type that is also required or is the
            // declaration itself is not forward declared.
            dependencies.AddRange(forwardTypes);
            dependencies.Remove(declaration);
            dependencies.RemoveRange(requiredTypes);
        }
    }

    public override void Visit(AttributedSymbol node, object state)
    {
        // A resolved attribute type is required unless it carries the IteratorName annotation; an
        // unresolved one adds nothing.
        var attributeType = node.AttributeTable.Resolved;
        if (attributeType != null && AnnotationExtensions.HasAnnotation(attributeType, WellKnownNames.IteratorName) == false)
        {
            requiredTypes.Add(attributeType);
        }
    }

    public override void Visit(CompositeExpression node, object state)
    {
        this.VisitOptional<LookupResult>(node.Result, state);
        this.VisitOptional<CallableSymbol>(node.Target, state);
        this.VisitAll<CallableSymbol>(node.Arguments, state);
    }

    public override void Visit(ArrayTypeReference node, object state)
    {
        this.VisitOptional<LookupResult>(node.Element, state);
    }

    public override void Visit(MaxSizeExpression node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Rank, state);
        this.VisitOptional<CallableSymbol>(node.Bound, state);
    }

    public override void Visit(BinaryExpression2 node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Left, state);
        this.VisitOptional<CallableSymbol>(node.Right, state);
    }

    public override void Visit(ExceptionDocumentation node, object state)
    {
        this.VisitAll<Statement2>(node.Children, state);
    }

    public override void Visit(ReferenceExpression node, object state)
    {
        this.VisitOptional<LookupResult>(node.Reference, state);
        this.VisitOptional<CallableSymbol>(node.Inner, state);
    }

    public override void Visit(WrappedExpression node, object state)
    {
        this.VisitOptional<LookupResult>(node.Reference, state);
        this.VisitOptional<CallableSymbol>(node.Inner, state);
    }

    public override void Visit(TypeSymbol2 node, object state)
    {
        // Base types are always visited ByDefinition, whatever state came in, because a C++ base
        // class must be a complete type.
        this.VisitAll<TypeReference>(node.BaseTypes, ByDefinition);
    }

    public override void Visit(TernaryOperation node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.ElsePart, state);
        this.VisitOptional<CallableSymbol>(node.ThenPart, state);
        this.VisitOptional<CallableSymbol>(node.Condition, state);
    }

    public override void Visit(EmptyMember node, object state)
    {
        // Both the scope and the arguments are visited ByDefinition, whatever state came in.
        this.VisitOptional<LookupResult>(node.Scope4, ByDefinition);
        this.VisitOptional<CallableSymbol>(node.Arguments, ByDefinition);
    }

    public override void Visit(ConstructorInitializer node, object state)
    {
        // Member set is visited ByReference, while attributes and base arguments keep the incoming
        // state.
        this.VisitAll<ParameterDeclaration>(node.MemberSet, ByReference);
        this.VisitOptional<ExceptionDocumentation>(node.Attributes2, state);
        this.VisitAll<CallableSymbol>(node.BaseArguments, state);
    }

    public override void Visit(ListNode3 node, object state)
    {
        this.VisitAll<Statement2>(node.Children, state);
    }

    public override void Visit(LeafNode node, object state)
    {
        this.VisitOptional<LookupResult>(node.Reference, state);
    }

    public override void Visit(TypeSymbol3 node, object state)
    {
        // Modifiers and lookup both start ByReference, so class-like targets found there can stay
        // forward declared.
        this.VisitAll<ParameterDeclaration>(node.modifiers, ByReference);
        this.VisitOptional<LookupResult>(node.lookup, ByReference);
    }

    public override void Visit(PairNode2 node, object state)
    {
        this.VisitOptional<Statement2>(node.Statement, state);
        this.VisitOptional<CallableSymbol>(node.Expression, state);
    }

    public override void Visit(BinaryOperation node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.LeftOperand, state);
        this.VisitOptional<CallableSymbol>(node.RightOperand, state);
    }

    public override void Visit(ReferenceNode2 node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.TargetRef, state);
    }

    public override void Visit(OwnerScope node, object state)
    {
        // The scope type's state comes from RequiresDefinition: ByDefinition if any of its
        // conditions holds, else ByReference.
        this.VisitOptional<LookupResult>(node.Scope4, RequiresDefinition(node) ? ByDefinition : ByReference);
        this.VisitOptional<CallableSymbol>(node.CallableRef, state);
    }

    public override void Visit(BranchNode node, object state)
    {
        this.VisitOptional<Statement2>(node.Condition, state);
        this.VisitOptional<CallableSymbol>(node.Then, state);
        this.VisitAll<CallableSymbol>(node.Candidates, state);
        this.VisitOptional<CallableSymbol>(node.Else, state);
        this.VisitOptional<ParameterDeclaration>(node.Guard, state);
    }

    public override void Visit(CompositeNode node, object state)
    {
        this.VisitOptional<Statement2>(node.Body, state);
        this.VisitOptional<CallableSymbol>(node.Callee, state);
        this.VisitOptional<ParameterDeclaration>(node.Argument, state);
    }

    public override void Visit(ConditionNode node, object state)
    {
        this.VisitOptional<Statement2>(node.Expression, state);
        this.VisitOptional<Statement2>(node.Alternative, state);
        this.VisitOptional<CallableSymbol>(node.Receiver, state);
    }

    public override void Visit(ForwardingSymbol node, object state)
    {
        this.VisitOptional<LookupResult>(node.TypeMap, state);
        this.VisitOptional<CallableSymbol>(node.Inner, state);
    }

    public override void Visit(MemberGroup2 node, object state)
    {
        var container = node.Scope5.Container;
        // The container owner's primary is always included, whatever the visit state.
        includedTypes?.Add(container.Owner.Primary);
        this.VisitOptional<LookupResult>(container.ElementType, state);
        this.VisitAll<CallableSymbol>(node.Children, state);
        this.VisitOptional<CallableSymbol>(node.Members, state);
    }

    public override void Visit(PairNode3 node, object state)
    {
        this.VisitOptional<ParameterDeclaration>(node.Second, state);
        this.VisitOptional<CallableSymbol>(node.First, state);
    }

    public override void Visit(NamedReference node, object state)
    {
        // An unresolved member adds nothing to the sets, but its qualifier and arguments are still
        // visited.
        var member = node.namedMembers.Resolved;
        if (member != null)
        {
            var owner = member.RequiredOwner.Primary;
            includedTypes?.Add(owner);
            // The owner becomes required only under ByDefinition; in other states it is only
            // included.
            if (state == ByDefinition)
            {
                requiredTypes.Add(owner);
            }
            this.VisitOptional<LookupResult>(member.Scope4, state);
        }
        this.VisitOptional<CallableSymbol>(node.Qualifier, state);
        this.VisitAll<LookupResult>(node.Arguments, state);
        this.VisitAll<LookupResult>(node.MemberArguments, state);
    }

    public override void Visit(Symbol node, object state)
    {
        this.VisitAll<AttributedSymbol>(node.Attributes, state);
    }

    public override void Visit(ClassSymbol3 node, object state)
    {
        // The field's scope starts ByReference; the promotion in Visit(TypeReference) can still
        // turn that into a definition.
        this.VisitOptional<LookupResult>(node.Scope4, ByReference);
        this.VisitAll<ParameterDeclaration>(node.MemberSet, ByReference);
        this.VisitOptional<ExceptionDocumentation>(node.Attributes2, state);
    }

    /// <summary>
    /// Sorts one type reference by state. Example: under ByReference a struct target is promoted to
    /// ByDefinition and becomes required, and its element types are then visited ByDefinition too.
    /// A class target stays ByReference and goes to dependencies, unless the owner is public and
    /// the target is not.
    /// </summary>
    public override void Visit(TypeReference node, object state)
    {
        var owner = node.RequiredOwner;
        var target = node.Reference.Definition.Primary;
        // Included unless the state is MemberScope with a public owner and a non-public target.
        if (state != MemberScope || !owner.IsPublic || target.IsPublic)
        {
            includedTypes?.Add(target);
        }
        if (state == ByReference)
        {
            switch (target.TypeKind)
            {
                case SymbolKind.Enum:
                case SymbolKind.Struct:
                    {
                        state = ByDefinition;
                        break;
                    }
                case SymbolKind.Class:
                case SymbolKind.Interface:
                case SymbolKind.ReferenceType:
                case SymbolKind.Delegate:
                    {
                        // A public owner with a non-public class-like target makes that target
                        // required instead of forward declared.
                        if (owner.IsPublic && !target.IsPublic)
                        {
                            requiredTypes.Add(target);
                        }
                        else
                        {
                            dependencies?.Add(target);
                        }
                        break;
                    }
            }
        }
        if (state == ByDefinition)
        {
            requiredTypes.Add(target);
        }
        // Only elements whose child node has Dictionary set get their resolved type scanned for
        // owner scopes; every element is visited afterwards with the possibly promoted state.
        for (var index = 0; index < target.ChildNodes.Count; ++index)
        {
            if (target.ChildNodes[index].Dictionary.IsSet)
            {
                ScanOwnerScopes(node.Elements[index].ResolvedType);
            }
        }
        this.VisitAll<LookupResult>(node.Elements, state);
    }

    public override void Visit(TypeArgument node, object state)
    {
        // The argument's owner is included when the argument is resolved. A non-imported
        // ValueNode2 then has its scope visited with null state, which in Visit(TypeReference)
        // only adds to includedTypes.
        var argument = node.Argument.Resolved;
        if (argument != null)
        {
            includedTypes?.Add(argument.RequiredOwner.Primary);
            if (argument is ValueNode2 value && node.IsImported == false)
            {
                this.VisitOptional<LookupResult>(value.Scope4, null);
            }
        }
        this.VisitAll<LookupResult>(node.Arguments, state);
    }

    public override void Visit(OverloadSet3 node, object state)
    {
        // Owner scopes of the source definition are scanned before the source reference itself is
        // visited.
        var source = node.Source.Value.Reference.Definition;
        ScanOwnerScopes(source);
        this.VisitOptional<TypeReference>(node.Source, state);
        this.VisitAll<CallableSymbol>(node.Alternatives, state);
    }

    public override void Visit(Forwarder node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Target, state);
    }

    public override void Visit(ValueNode2 node, object state)
    {
        // The scope is visited ByReference once for each binding that is present.
        if (node.LeftBinding.HasValue)
        {
            this.VisitOptional<LookupResult>(node.Scope4, ByReference);
        }
        if (node.RightBinding.HasValue)
        {
            this.VisitOptional<LookupResult>(node.Scope4, ByReference);
        }
        this.VisitOptional<ExceptionDocumentation>(node.LeftBinding, state);
        this.VisitOptional<ExceptionDocumentation>(node.RightBinding, state);
    }

    public override void Visit(ReturnNode node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Expression, state);
    }

    public override void Visit(CaseLabel node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Value, state);
    }

    public override void Visit(SwitchSection node, object state)
    {
        this.VisitAll<Statement2>(node.Statements, state);
        this.VisitAll<CaseLabel>(node.Labels, state);
    }

    public override void Visit(SwitchNode node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Selector, state);
        this.VisitAll<SwitchSection>(node.Sections, state);
    }

    public override void Visit(lv node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Value, state);
    }

    public override void Visit(TryNode node, object state)
    {
        this.VisitOptional<ExceptionDocumentation>(node.Body, state);
        this.VisitOptional<ExceptionDocumentation>(node.Handler, state);
        this.VisitOptional<ExceptionDocumentation>(node.Cleanup, state);
        this.VisitOptional<ParameterDeclaration>(node.Variable, state);
    }

    public override void Visit(DeclarationBase node, object state)
    {
        // Scans owner scopes along the enclosing Scope3 chain, then visits methods, fields and
        // attributes with the incoming state.
        ScanOwnerScopes(node.Scope3);
        this.VisitEach<Symbol>(node.Methods, state);
        this.VisitEach<ClassSymbol3>(node.Fields, state);
        this.VisitAll<AttributedSymbol>(node.Attributes, state);
    }

    public override void Visit(PropertyAccessor node, object state)
    {
        this.VisitOptional<CallableSymbol>(node.Value, state);
    }

    public override void Visit(ParameterDeclaration node, object state)
    {
        // For accessor-bound parameters, a value-type parameter type reached ByReference is
        // promoted to ByDefinition. Attributes and modifiers are always visited ByDefinition.
        if (node.IsAccessorBound)
        {
            this.VisitOptional<LookupResult>(node.Type, (state == ByReference && node.Type.Value.SatisfiesConstraint(SymbolKind.ValueType)) ? ByDefinition : state);
            this.VisitAll<AttributedSymbol>(node.Attributes, ByDefinition);
            this.VisitOptional<CallableSymbol>(node.Modifiers, ByDefinition);
        }
        else
        {
            this.VisitOptional<LookupResult>(node.Type, state);
            this.VisitOptional<CallableSymbol>(node.Modifiers, state);
        }
    }

    public override void Visit(BlockContainer node, object state)
    {
        this.VisitOptional<Statement2>(node.Body, state);
        this.VisitOptional<CallableSymbol>(node.Statements, state);
    }

    /// <summary>
    /// Only OverloadSet2 types contribute a namespace; each one is normalized, and the "CodeX"
    /// context is removed from the result.
    /// </summary>
    static KeyBuffer<Context> CollectNamespaces(KeyBuffer<DeclarationBase> types)
    {
        var namespaces = new KeyBuffer<Context>(12);
        namespaces.AddRange(types.Where(candidate => candidate is OverloadSet2).Select(candidate => candidate.ContainingType.Namespace.Value.Normalize()));
        namespaces.Remove((Context)"CodeX");
        return namespaces;
    }

    static bool IsExcludedType(DeclarationBase declaration)
    {
        // The check needs the dot, so "::System.String" is excluded but "::SystemX" is not.
        if (declaration.FullName.StartsWith("::System.")) return true;
        if (declaration.AllMethodsFlagged) return true;
        return false;
    }

    static bool RequiresDefinition(OwnerScope scope)
    {
        // A definition is needed when any condition holds: the scope type is not a reference type,
        // the owner is a struct, storage is inline, or the owner derives from the exception type.
        // The method returns false only when none hold.
        if (scope.Scope4.Value.SatisfiesConstraint(SymbolKind.ReferenceType) == false) return true;
        if (scope.RequiredOwner is StructDeclaration) return true;
        if (CodeExtensions.GetStorageKind(scope) == StorageKind.Inline) return true;
        if (scope.RequiredOwner.IsDerivedFrom(WellKnownNames.ExceptionType)) return true;
        return false;
    }

    /// <summary>
    /// Walks the declaration and each enclosing Scope3 until null. Every owner scope that needs no
    /// definition has its type visited with MemberScope, so in Visit(TypeReference) that type can
    /// only reach includedTypes.
    /// </summary>
    void ScanOwnerScopes(DeclarationBase declaration)
    {
        for (; declaration != null; declaration = declaration.Scope3)
        {
            foreach (OwnerScope scope in declaration.Methods.OfType<OwnerScope>())
            {
                if (RequiresDefinition(scope) == false)
                {
                    scope.Scope4.Value.Accept(this, MemberScope);
                }
            }
        }
    }
}
