using System.IO;

/// <summary>
/// Provides Java code generation into a Maven source layout.
/// </summary>
internal sealed class JavaGenerator2 : GeneratorBase
{
	private NameProvider resolverSelf;
	private NameProvider resolverBase;

	/// <summary>
	/// Gets the referenced block kinds.
	/// </summary>
	public override NativeBlockPlacement[] ReferencedTypes
	{
		get
		{
			return new NativeBlockPlacement[0];
		}
	}

	/// <summary>
	/// Initializes a new <see cref="JavaGenerator2"/> instance.
	/// </summary>
	public JavaGenerator2()
	{
		this.resolverSelf = this;
		this.resolverBase = new DefaultNameProvider();
	}

	/// <inheritdoc/>
	public override bool IsNameAllowed(string fileName)
	{
		return true;
	}

	/// <inheritdoc/>
	public override void EmitUnit(BlockHandler writer, ReportHandler report)
	{

	}

	/// <inheritdoc/>
	public override void Generate(GenerationContext context)
	{
		// Clears old .java files from the output tree before writing new ones.
		this.CleanOutput("*.java", new string[] { "src", "main", "java" });

		foreach (DeclarationBase e in this.Types)
		{
			// Partial types and types with AllMethodsFlagged get no file.
			if (e.IsPartial || e.AllMethodsFlagged)
			{
				continue;
			}

			string subPath = e.ContainingType.Unit.Name.GetFullName().ToString().ToLowerInvariant();
			string name = this.resolverSelf.GetClassName(e, false);

			string fileName = $"{this.ExecutionDirectory}\\src\\main\\java\\{subPath.Replace(".", "\\")}\\{name}.java";
			GeneratorBase.EnsureDirectory(fileName);

			string text;

			using (var writer = new StringWriter())
			{
				using (SourceWriterBase markup = new JavaCodeEmitter(writer, context))
				{
					this.ConfigureEmitter(markup);

					markup.Scope = this.Scope;
					markup.Header = this.Scope.CreateHeader(Path.GetFileName(fileName));
					markup.Style = this.resolverSelf;

					// The emitter is disposed before ToString, so its pending segments are flushed
					// into the text.
					e.Accept(markup, null);
				}

				text = writer.ToString();
			}

			this.WriteOutput(fileName, text);
		}

		this.FinishOutput();
	}

	/// <inheritdoc/>
	public override string GetFieldName(Symbol field)
	{
		return this.resolverBase.GetFieldName(field);
	}

	/// <inheritdoc/>
	public override string GetMemberName(ParameterDeclaration member)
	{
		return this.resolverBase.GetMemberName(member);
	}

	/// <inheritdoc/>
	public override string GetClassName(DeclarationBase declaration, bool useQualifiers = false)
	{
		return this.resolverBase.GetClassName(declaration, useQualifiers);
	}

	/// <inheritdoc/>
	public override void ValidateSettings()
	{
		// With a naming style set, names come from the default provider, which looks the
		// project's naming style up for each declaration; this generator's own overrides only
		// delegate to it.
		if (this.Arguments.GetValue(BuildFlags.NamingStyle) != null)
		{
			this.resolverBase = new DefaultNameProvider();
		}

		if (this.Arguments.Has(BuildFlags.AvoidReservedWords))
		{
			// Avoiding reserved words wraps the names in escaping, then in the underscore to
			// dollar rewrite.
			this.resolverSelf = new DollarSuffixNamer(new EscapingNameProvider(this, true));
		}
	}

	/// <summary>
	/// Rewrites names that end with an underscore.
	/// </summary>
	private sealed class DollarSuffixNamer : NameProvider
	{
		private readonly NameProvider Base;

		/// <summary>
		/// Gets a value indicating whether the underlying provider always rewrites names.
		/// </summary>
		public bool HasReservedSuffix
		{
			get
			{
				return this.Base.AlwaysRewriteName;
			}
		}

		/// <inheritdoc/>
		public string GetFieldName(Symbol field)
		{
			return RewriteName(this.Base.GetFieldName(field));
		}

		/// <inheritdoc/>
		public string GetMemberName(ParameterDeclaration member)
		{
			return RewriteName(this.Base.GetMemberName(member));
		}

		/// <inheritdoc/>
		public string GetClassName(DeclarationBase declaration, bool useQualifiers = false)
		{
			return RewriteName(this.Base.GetClassName(declaration, useQualifiers));
		}

		/// <summary>
		/// Initializes a new <see cref="DollarSuffixNamer"/> instance.
		/// </summary>
		/// <param name="qualificationBase">The underlying name provider.</param>
		internal DollarSuffixNamer(NameProvider qualificationBase)
		{
			this.Base = qualificationBase;
		}

		/// <summary>
		/// Replaces a trailing underscore with a leading dollar sign.
		/// </summary>
		/// <param name="value">The previous name of an indentifier.</param>
		/// <returns>The new name of the identifier.</returns>
		[HotPath]
		private static string RewriteName(string value)
		{
			if (value.EndsWith("_"))
			{
				return "$" + value.Substring(0, value.Length - 1);
			}

			return value;
		}
	}
}
