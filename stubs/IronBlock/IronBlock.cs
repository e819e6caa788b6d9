// Stand-in for the IronBlock package (skeleton; the Blockly issue fills it).
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace IronBlock
{
    public class Context
    {
    }

    public class Value
    {
        public string Name { get; set; }
        public object Evaluate(Context context) => null;
    }

    public abstract class IBlock
    {
        public IList<Value> Values { get; } = new List<Value>();
        public virtual object Evaluate(Context context) => null;
    }

    public class Workspace
    {
        public object Evaluate() => null;
        public SyntaxNode Generate() => null;
    }

    public class Parser
    {
        public Parser AddBlock(string type, IBlock block) => this;
        public Workspace Parse(string xml) => new Workspace();
    }
}

namespace IronBlock.Blocks
{
    public static class Extensions
    {
        public static Parser AddStandardBlocks(this Parser parser) => parser;
    }
}
