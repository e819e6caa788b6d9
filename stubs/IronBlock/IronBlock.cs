// Stand-in for the IronBlock package, which the registry does not serve. It holds only what the
// Blockly page calls: it parses Blockly XML, runs the blocks of the page's toolbox and generates
// the same program as C# script code (a Roslyn syntax tree).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;

namespace IronBlock
{
    /// <summary>
    /// The variables and procedures of a run. A procedure call runs in a child context that holds
    /// its arguments; every other variable is global, as in Blockly's own generated JavaScript.
    /// </summary>
    public class Context
    {
        internal Context(Context parent = null)
        {
            Parent = parent;
            Functions = parent?.Functions ?? new Dictionary<string, IBlock>();
        }

        internal Context Parent { get; }
        internal Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
        internal Dictionary<string, IBlock> Functions { get; }
        // Numbers the counters of generated loops, so nested loops get different names.
        internal int Loops { get; set; }

        internal object Get(string name) => Variables.TryGetValue(name, out var value) ? value : Parent?.Get(name);

        internal void Set(string name, object value)
        {
            if (Parent == null || Variables.ContainsKey(name)) Variables[name] = value;
            else Parent.Set(name, value);
        }
    }

    /// <summary>
    /// A named input of a block: a value input, or a statement input holding a chain of blocks.
    /// </summary>
    public class Value
    {
        public string Name { get; set; }
        internal IBlock Block { get; set; }

        // On a statement input this runs the whole chain, as each block runs the blocks after it.
        public object Evaluate(Context context) => Block?.Evaluate(context);
    }

    /// <summary>
    /// A block of the program, made by copying the block registered for its type.
    /// </summary>
    public abstract class IBlock
    {
        public IList<Value> Values { get; private set; } = new List<Value>();
        internal IList<Value> Statements { get; private set; } = new List<Value>();
        internal Dictionary<string, string> Fields { get; private set; } = new Dictionary<string, string>();
        internal XElement Mutation { get; set; }
        internal IBlock Next { get; set; }
        internal string Type { get; set; }

        /// <summary>
        /// Runs the blocks chained after this one; overrides do their own work, then call this.
        /// </summary>
        public virtual object Evaluate(Context context) => Next?.Evaluate(context);

        internal virtual SyntaxNode Generate(Context context) => throw new NotSupportedException($"No C# code for block {Type}.");

        // The copy shares everything but its inputs with the registered block, so that every print
        // block of a program adds to the Text list of the page's one print block.
        internal IBlock Copy()
        {
            var block = (IBlock)MemberwiseClone();
            block.Values = new List<Value>();
            block.Statements = new List<Value>();
            block.Fields = new Dictionary<string, string>();
            return block;
        }

        internal object Input(string name, Context context) => Values.FirstOrDefault(v => v.Name == name)?.Evaluate(context);

        internal void Run(string name, Context context) => Statements.FirstOrDefault(v => v.Name == name)?.Evaluate(context);

        // An empty input generates the fallback, as Blockly's own generators put in a default.
        internal ExpressionSyntax Code(string name, Context context, ExpressionSyntax fallback) =>
            (ExpressionSyntax)Values.FirstOrDefault(v => v.Name == name)?.Block?.Generate(context) ?? fallback;

        internal BlockSyntax Body(string name, Context context) =>
            Block(Chain(Statements.FirstOrDefault(v => v.Name == name)?.Block, context));

        internal static IEnumerable<StatementSyntax> Chain(IBlock first, Context context)
        {
            for (var block = first; block != null; block = block.Next)
            {
                // A value block lying loose in the workspace has no statement to give.
                if (block.Generate(context) is StatementSyntax statement) yield return statement;
            }
        }

        // Blockly names may hold spaces and other characters that C# names cannot.
        internal static string Name(string name) => Regex.Replace(Regex.Replace(name, @"\W", "_"), @"^\d", "_$0");
    }

    /// <summary>
    /// A parsed program: the workspace's top blocks and its variables.
    /// </summary>
    public class Workspace
    {
        private readonly IList<IBlock> blocks;
        private readonly IList<string> variables;

        internal Workspace(IList<IBlock> blocks, IList<string> variables)
        {
            this.blocks = blocks;
            this.variables = variables;
        }

        public object Evaluate()
        {
            var context = new Context();
            // Procedures are known before anything runs, so a call may stand above its definition.
            foreach (var block in blocks.Where(IsProcedure)) context.Functions[block.Fields["NAME"]] = block;
            foreach (var block in blocks) block.Evaluate(context);
            return null;
        }

        /// <summary>
        /// A C# script: the variables, typed dynamic as a Blockly variable may hold any value, then
        /// the procedures as methods and the other blocks as statements, in workspace order.
        /// </summary>
        public SyntaxNode Generate()
        {
            var context = new Context();
            var members = variables.Select(name => (MemberDeclarationSyntax)GlobalStatement(LocalDeclarationStatement(
                VariableDeclaration(IdentifierName("dynamic")).AddVariables(VariableDeclarator(IBlock.Name(name))
                    .WithInitializer(EqualsValueClause(LiteralExpression(SyntaxKind.NullLiteralExpression)))))));
            foreach (var block in blocks)
            {
                members = IsProcedure(block)
                    ? members.Append((MemberDeclarationSyntax)block.Generate(context))
                    : members.Concat(IBlock.Chain(block, context).Select(GlobalStatement));
            }
            return CompilationUnit().WithMembers(List(members));
        }

        private static bool IsProcedure(IBlock block) => block.Type.StartsWith("procedures_def");
    }

    /// <summary>
    /// Reads Blockly XML into blocks, each a copy of the block registered for its type.
    /// </summary>
    public class Parser
    {
        private readonly Dictionary<string, IBlock> blocks = new Dictionary<string, IBlock>();

        public Parser AddBlock(string type, IBlock block)
        {
            blocks[type] = block;
            return this;
        }

        public Workspace Parse(string xml)
        {
            var root = XElement.Parse(xml);
            // Blockly writes its XML in a namespace; dropping it keeps the element names below short.
            foreach (var element in root.DescendantsAndSelf()) element.Name = element.Name.LocalName;
            return new Workspace(
                root.Elements("block").Select(ParseBlock).ToList(),
                root.Element("variables")?.Elements("variable").Select(v => v.Value).ToList() ?? new List<string>());
        }

        private IBlock ParseBlock(XElement element)
        {
            if (element == null) return null;
            string type = (string)element.Attribute("type");
            if (!blocks.TryGetValue(type, out var registered)) throw new NotSupportedException($"Unknown block type {type}.");
            var block = registered.Copy();
            block.Type = type;
            block.Mutation = element.Element("mutation");
            foreach (var field in element.Elements("field")) block.Fields[(string)field.Attribute("name")] = field.Value;
            foreach (var input in element.Elements("value")) block.Values.Add(ParseInput(input));
            foreach (var input in element.Elements("statement")) block.Statements.Add(ParseInput(input));
            block.Next = ParseBlock(element.Element("next")?.Element("block"));
            return block;
        }

        // A shadow block fills an input until a real block is put there (math_change's DELTA).
        private Value ParseInput(XElement input) =>
            new Value { Name = (string)input.Attribute("name"), Block = ParseBlock(input.Element("block") ?? input.Element("shadow")) };
    }
}
