// Stand-in for Godot's C# source generators, not the real Godot.SourceGenerators: emits the MethodName and PropertyName classes only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace Godot.SourceGenerators
{
    /// <summary>
    /// For every partial top-level class in the compilation deriving (directly or indirectly) from
    /// <c>Godot.GodotObject</c>, emits nested <c>PropertyName</c> and <c>MethodName</c> classes holding
    /// one <c>Godot.StringName</c> per field/property and per method declared in the class itself.
    /// </summary>
    [Generator(LanguageNames.CSharp)]
    public sealed class ScriptNamesGenerator : IIncrementalGenerator
    {
        private const string GodotObjectMetadataName = "Godot.GodotObject";
        private const string PropertyNameClass = "PropertyName";
        private const string MethodNameClass = "MethodName";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            IncrementalValuesProvider<GeneratedFile> files = context.SyntaxProvider
                .CreateSyntaxProvider(
                    (node, _) => node is ClassDeclarationSyntax cds && IsPartial(cds),
                    (ctx, ct) => Transform(ctx, ct))
                .Where(f => f != null);

            context.RegisterSourceOutput(files, (spc, file) =>
                spc.AddSource(file.HintName, SourceText.From(file.Source, Encoding.UTF8)));
        }

        private static bool IsPartial(ClassDeclarationSyntax cds)
        {
            foreach (SyntaxToken modifier in cds.Modifiers)
            {
                if (modifier.IsKind(SyntaxKind.PartialKeyword))
                    return true;
            }
            return false;
        }

        private static GeneratedFile Transform(GeneratorSyntaxContext ctx, CancellationToken ct)
        {
            var declaration = (ClassDeclarationSyntax)ctx.Node;
            var symbol = ctx.SemanticModel.GetDeclaredSymbol(declaration, ct) as INamedTypeSymbol;
            if (symbol == null || symbol.TypeKind != TypeKind.Class)
                return null;

            // Top-level, non-generic classes only.
            if (symbol.ContainingType != null || symbol.IsGenericType)
                return null;

            if (!DerivesFromGodotObject(symbol))
                return null;

            // Handle each class once: only from its first partial declaration.
            if (!IsFirstPartialDeclaration(symbol, declaration, ct))
                return null;

            ct.ThrowIfCancellationRequested();
            return new GeneratedFile(GetHintName(symbol), GenerateSource(symbol));
        }

        private static bool DerivesFromGodotObject(INamedTypeSymbol symbol)
        {
            for (INamedTypeSymbol type = symbol.BaseType; type != null; type = type.BaseType)
            {
                if (GetMetadataName(type) == GodotObjectMetadataName)
                    return true;
            }
            return false;
        }

        private static string GetMetadataName(INamedTypeSymbol type)
        {
            string name = type.MetadataName;
            if (type.ContainingType != null)
                return GetMetadataName(type.ContainingType) + "+" + name;
            INamespaceSymbol ns = type.ContainingNamespace;
            if (ns == null || ns.IsGlobalNamespace)
                return name;
            return ns.ToDisplayString() + "." + name;
        }

        private static bool IsFirstPartialDeclaration(INamedTypeSymbol symbol, ClassDeclarationSyntax declaration, CancellationToken ct)
        {
            foreach (SyntaxReference reference in symbol.DeclaringSyntaxReferences)
            {
                if (reference.GetSyntax(ct) is ClassDeclarationSyntax cds && IsPartial(cds))
                {
                    return reference.SyntaxTree == declaration.SyntaxTree
                        && reference.Span == declaration.Span;
                }
            }
            return false;
        }

        private static string GetHintName(INamedTypeSymbol symbol)
        {
            INamespaceSymbol ns = symbol.ContainingNamespace;
            string fullName = ns == null || ns.IsGlobalNamespace
                ? symbol.Name
                : ns.ToDisplayString() + "." + symbol.Name;
            return fullName + ".ScriptNames.g.cs";
        }

        private static string GenerateSource(INamedTypeSymbol symbol)
        {
            var propertyNames = new List<string>();
            var methodNames = new List<string>();
            var seenProperties = new HashSet<string>(StringComparer.Ordinal);
            var seenMethods = new HashSet<string>(StringComparer.Ordinal);

            foreach (ISymbol member in symbol.GetMembers())
            {
                if (member.IsImplicitlyDeclared || IsSkippedName(member.Name, symbol.Name))
                    continue;

                var field = member as IFieldSymbol;
                if (field != null)
                {
                    if (!field.IsStatic && !field.IsConst && field.AssociatedSymbol == null
                        && seenProperties.Add(field.Name))
                    {
                        propertyNames.Add(field.Name);
                    }
                    continue;
                }

                var property = member as IPropertySymbol;
                if (property != null)
                {
                    if (!property.IsStatic && !property.IsIndexer
                        && property.ExplicitInterfaceImplementations.IsEmpty
                        && seenProperties.Add(property.Name))
                    {
                        propertyNames.Add(property.Name);
                    }
                    continue;
                }

                var method = member as IMethodSymbol;
                if (method != null)
                {
                    if (method.MethodKind == MethodKind.Ordinary && !method.IsGenericMethod
                        && seenMethods.Add(method.Name))
                    {
                        methodNames.Add(method.Name);
                    }
                }
            }

            string baseType = symbol.BaseType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);

            var sb = new StringBuilder();
            sb.Append("// <auto-generated/>\n");
            sb.Append("#nullable disable\n");
            // Every generated field is declared `new`; most hide nothing, so silence CS0109.
            sb.Append("#pragma warning disable CS0109\n");

            INamespaceSymbol ns = symbol.ContainingNamespace;
            if (ns != null && !ns.IsGlobalNamespace)
            {
                string nsName = ns.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat
                    .WithGlobalNamespaceStyle(SymbolDisplayGlobalNamespaceStyle.Omitted));
                sb.Append("namespace ").Append(nsName).Append(";\n");
            }

            sb.Append("partial class ").Append(EscapeIdentifier(symbol.Name)).Append('\n');
            sb.Append("{\n");
            AppendNamesClass(sb, PropertyNameClass, baseType, propertyNames);
            AppendNamesClass(sb, MethodNameClass, baseType, methodNames);
            sb.Append("}\n");
            return sb.ToString();
        }

        private static void AppendNamesClass(StringBuilder sb, string className, string baseType, List<string> names)
        {
            sb.Append("    public new class ").Append(className)
                .Append(" : ").Append(baseType).Append('.').Append(className).Append('\n');
            sb.Append("    {\n");
            foreach (string name in names)
            {
                sb.Append("        public new static readonly global::Godot.StringName ")
                    .Append(EscapeIdentifier(name))
                    .Append(" = \"").Append(name).Append("\";\n");
            }
            sb.Append("    }\n");
        }

        private static bool IsSkippedName(string name, string className)
        {
            return name == className || name == PropertyNameClass || name == MethodNameClass;
        }

        private static string EscapeIdentifier(string name)
        {
            return SyntaxFacts.GetKeywordKind(name) != SyntaxKind.None ? "@" + name : name;
        }

        /// <summary>Equatable pipeline output, so unchanged classes are not re-emitted.</summary>
        private sealed class GeneratedFile : IEquatable<GeneratedFile>
        {
            public GeneratedFile(string hintName, string source)
            {
                HintName = hintName;
                Source = source;
            }

            public string HintName { get; }
            public string Source { get; }

            public bool Equals(GeneratedFile other)
            {
                return other != null
                    && string.Equals(HintName, other.HintName, StringComparison.Ordinal)
                    && string.Equals(Source, other.Source, StringComparison.Ordinal);
            }

            public override bool Equals(object obj) => Equals(obj as GeneratedFile);

            public override int GetHashCode()
            {
                return (StringComparer.Ordinal.GetHashCode(HintName) * 397)
                    ^ StringComparer.Ordinal.GetHashCode(Source);
            }
        }
    }
}
