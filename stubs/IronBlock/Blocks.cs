// Stand-in for the IronBlock package: the block types of the Blockly page's toolbox, including
// those its Variables and Functions categories create.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;

namespace IronBlock.Blocks
{
    /// <summary>
    /// A block type given by how it runs and by the C# it generates. The blocks chained after it
    /// run after its own work.
    /// </summary>
    internal class StandardBlock : IBlock
    {
        private readonly Func<IBlock, Context, object> evaluate;
        private readonly Func<IBlock, Context, SyntaxNode> generate;

        public StandardBlock(Func<IBlock, Context, object> evaluate, Func<IBlock, Context, SyntaxNode> generate)
        {
            this.evaluate = evaluate;
            this.generate = generate;
        }

        public override object Evaluate(Context context)
        {
            var result = evaluate(this, context);
            base.Evaluate(context);
            return result;
        }

        internal override SyntaxNode Generate(Context context) => generate(this, context);
    }

    /// <summary>
    /// Thrown by procedures_ifreturn to leave the procedure; the call catches it.
    /// </summary>
    internal class ReturnException : Exception
    {
        public ReturnException(object value) => Value = value;
        public object Value { get; }
    }

    public static class Extensions
    {
        private static readonly ExpressionSyntax Null = LiteralExpression(SyntaxKind.NullLiteralExpression);
        private static readonly ExpressionSyntax False = LiteralExpression(SyntaxKind.FalseLiteralExpression);
        private static readonly ExpressionSyntax Zero = Number(0);
        private static readonly ExpressionSyntax Empty = LiteralExpression(SyntaxKind.StringLiteralExpression, Literal(""));

        private static readonly Dictionary<string, SyntaxKind> Operators = new Dictionary<string, SyntaxKind>
        {
            ["EQ"] = SyntaxKind.EqualsExpression, ["NEQ"] = SyntaxKind.NotEqualsExpression,
            ["LT"] = SyntaxKind.LessThanExpression, ["LTE"] = SyntaxKind.LessThanOrEqualExpression,
            ["GT"] = SyntaxKind.GreaterThanExpression, ["GTE"] = SyntaxKind.GreaterThanOrEqualExpression,
            ["AND"] = SyntaxKind.LogicalAndExpression, ["OR"] = SyntaxKind.LogicalOrExpression,
            ["ADD"] = SyntaxKind.AddExpression, ["MINUS"] = SyntaxKind.SubtractExpression,
            ["MULTIPLY"] = SyntaxKind.MultiplyExpression, ["DIVIDE"] = SyntaxKind.DivideExpression,
        };

        // math_single's operators (NEG and POW10 apart) with the Math method of the same work.
        private static readonly Dictionary<string, (string Method, Func<double, double> Apply)> MathFunctions = new Dictionary<string, (string, Func<double, double>)>
        {
            ["ROOT"] = ("Math.Sqrt", Math.Sqrt), ["ABS"] = ("Math.Abs", Math.Abs), ["LN"] = ("Math.Log", Math.Log),
            ["LOG10"] = ("Math.Log10", Math.Log10), ["EXP"] = ("Math.Exp", Math.Exp),
        };

        /// <summary>
        /// Registers only the blocks below; IronBlock's AddStandardBlocks also registers list,
        /// colour and further text and math blocks.
        /// </summary>
        public static Parser AddStandardBlocks(this Parser parser)
        {
            void Add(string type, Func<IBlock, Context, object> evaluate, Func<IBlock, Context, SyntaxNode> generate) =>
                parser.AddBlock(type, new StandardBlock(evaluate, generate));

            Add("controls_if", (b, c) =>
            {
                for (int i = 0; i < Branches(b); i++)
                {
                    if (b.Input("IF" + i, c) is true)
                    {
                        b.Run("DO" + i, c);
                        return null;
                    }
                }
                b.Run("ELSE", c);
                return null;
            }, (b, c) =>
            {
                // Built from the last branch back, each if statement the else clause of the one before.
                StatementSyntax statement = null;
                var otherwise = b.Mutation?.Attribute("else") != null ? ElseClause(b.Body("ELSE", c)) : null;
                for (int i = Branches(b) - 1; i >= 0; i--)
                {
                    statement = IfStatement(b.Code("IF" + i, c, False), b.Body("DO" + i, c)).WithElse(otherwise);
                    otherwise = ElseClause(statement);
                }
                return statement;
            });
            Add("logic_compare", (b, c) => Compare(b.Fields["OP"], b.Input("A", c), b.Input("B", c)), (b, c) => Binary(b, c, Zero));
            Add("logic_operation", (b, c) => b.Fields["OP"] == "AND"
                ? b.Input("A", c) is true && b.Input("B", c) is true
                : b.Input("A", c) is true || b.Input("B", c) is true, (b, c) => Binary(b, c, False));
            Add("logic_negate", (b, c) => !(b.Input("BOOL", c) is true),
                (b, c) => PrefixUnaryExpression(SyntaxKind.LogicalNotExpression, Parenthesize(b.Code("BOOL", c, False))));
            Add("logic_boolean", (b, c) => b.Fields["BOOL"] == "TRUE",
                (b, c) => LiteralExpression(b.Fields["BOOL"] == "TRUE" ? SyntaxKind.TrueLiteralExpression : SyntaxKind.FalseLiteralExpression));

            Add("controls_repeat_ext", (b, c) =>
            {
                var times = ToNumber(b.Input("TIMES", c));
                for (int i = 0; i < times; i++) b.Run("DO", c);
                return null;
            }, (b, c) =>
            {
                var count = Identifier("count" + c.Loops++);
                return ForStatement(b.Body("DO", c))
                    .WithDeclaration(VariableDeclaration(PredefinedType(Token(SyntaxKind.IntKeyword)))
                        .AddVariables(VariableDeclarator(count).WithInitializer(EqualsValueClause(Number(0)))))
                    .WithCondition(BinaryExpression(SyntaxKind.LessThanExpression, IdentifierName(count), b.Code("TIMES", c, Zero)))
                    .AddIncrementors(PostfixUnaryExpression(SyntaxKind.PostIncrementExpression, IdentifierName(count)));
            });
            Add("controls_whileUntil", (b, c) =>
            {
                var until = b.Fields["MODE"] == "UNTIL";
                while ((b.Input("BOOL", c) is true) != until) b.Run("DO", c);
                return null;
            }, (b, c) =>
            {
                var condition = b.Code("BOOL", c, False);
                return WhileStatement(b.Fields["MODE"] == "UNTIL"
                    ? PrefixUnaryExpression(SyntaxKind.LogicalNotExpression, ParenthesizedExpression(condition))
                    : condition, b.Body("DO", c));
            });

            Add("math_number", (b, c) => double.Parse(b.Fields["NUM"], CultureInfo.InvariantCulture),
                (b, c) => Number(double.Parse(b.Fields["NUM"], CultureInfo.InvariantCulture)));
            Add("math_arithmetic", (b, c) =>
            {
                double x = ToNumber(b.Input("A", c)), y = ToNumber(b.Input("B", c));
                return b.Fields["OP"] switch
                {
                    "ADD" => x + y,
                    "MINUS" => x - y,
                    "MULTIPLY" => x * y,
                    "DIVIDE" => x / y,
                    _ => Math.Pow(x, y),
                };
            }, (b, c) => b.Fields["OP"] switch
            {
                "POWER" => Call("Math.Pow", b.Code("A", c, Zero), b.Code("B", c, Zero)),
                // Blockly's numbers are doubles, while C# divides the literal 7 by 2 as integers.
                "DIVIDE" => BinaryExpression(SyntaxKind.DivideExpression,
                    CastExpression(PredefinedType(Token(SyntaxKind.DoubleKeyword)), Parenthesize(b.Code("A", c, Zero))), Parenthesize(b.Code("B", c, Zero))),
                _ => Binary(b, c, Zero),
            });
            Add("math_single", (b, c) =>
            {
                var x = ToNumber(b.Input("NUM", c));
                return b.Fields["OP"] switch
                {
                    "NEG" => -x,
                    "POW10" => Math.Pow(10, x),
                    var op => MathFunctions[op].Apply(x),
                };
            }, (b, c) =>
            {
                var x = b.Code("NUM", c, Zero);
                return b.Fields["OP"] switch
                {
                    "NEG" => PrefixUnaryExpression(SyntaxKind.UnaryMinusExpression, Parenthesize(x)),
                    "POW10" => Call("Math.Pow", Number(10), x),
                    var op => Call(MathFunctions[op].Method, x),
                };
            });

            Add("text", (b, c) => b.Fields["TEXT"], (b, c) => LiteralExpression(SyntaxKind.StringLiteralExpression, Literal(b.Fields["TEXT"])));
            Add("text_length", (b, c) => (double)Convert.ToString(b.Input("VALUE", c)).Length,
                (b, c) => MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, Call("Convert.ToString", b.Code("VALUE", c, Empty)), IdentifierName("Length")));
            Add("text_print", (b, c) =>
            {
                Console.WriteLine(b.Input("TEXT", c));
                return null;
            }, (b, c) => ExpressionStatement(Call("Console.WriteLine", b.Code("TEXT", c, Empty))));
            // The page has no prompt of its own, so the block reads a line from the console and
            // does not show its message. The browser has no console input (Console.ReadLine throws
            // there), so in the browser the answer is empty: no text, or 0 as a number.
            Add("text_prompt_ext", (b, c) =>
            {
                var answer = OperatingSystem.IsBrowser() ? null : Console.ReadLine();
                return b.Fields["TYPE"] == "NUMBER" ? ToNumber(answer) : answer;
            }, (b, c) => b.Fields["TYPE"] == "NUMBER"
                ? Call("Convert.ToDouble", Call("Console.ReadLine"))
                : Call("Console.ReadLine"));

            Add("variables_get", (b, c) => c.Get(b.Fields["VAR"]), (b, c) => IdentifierName(IBlock.Name(b.Fields["VAR"])));
            Add("variables_set", (b, c) =>
            {
                c.Set(b.Fields["VAR"], b.Input("VALUE", c));
                return null;
            }, (b, c) => ExpressionStatement(AssignmentExpression(SyntaxKind.SimpleAssignmentExpression,
                IdentifierName(IBlock.Name(b.Fields["VAR"])), b.Code("VALUE", c, Zero))));
            Add("math_change", (b, c) =>
            {
                c.Set(b.Fields["VAR"], ToNumber(c.Get(b.Fields["VAR"])) + ToNumber(b.Input("DELTA", c)));
                return null;
            }, (b, c) =>
            {
                // A variable not set yet counts as 0, as in the run.
                var variable = IdentifierName(IBlock.Name(b.Fields["VAR"]));
                return ExpressionStatement(AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, variable, BinaryExpression(SyntaxKind.AddExpression,
                    ParenthesizedExpression(BinaryExpression(SyntaxKind.CoalesceExpression, variable, Zero)), Parenthesize(b.Code("DELTA", c, Zero)))));
            });

            // A definition does nothing when run; the workspace registers it before the run.
            Add("procedures_defnoreturn", (b, c) => null, Procedure);
            Add("procedures_defreturn", (b, c) => null, Procedure);
            Add("procedures_callnoreturn", CallProcedure, (b, c) => ExpressionStatement(ProcedureCall(b, c)));
            Add("procedures_callreturn", CallProcedure, ProcedureCall);
            Add("procedures_ifreturn", (b, c) =>
            {
                if (b.Input("CONDITION", c) is true) throw new ReturnException(HasValue(b) ? b.Input("VALUE", c) : null);
                return null;
            }, (b, c) => IfStatement(b.Code("CONDITION", c, False), ReturnStatement(HasValue(b) ? b.Code("VALUE", c, Null) : null)));
            return parser;
        }

        // controls_if's mutation counts its else-if branches; the first if is not counted.
        private static int Branches(IBlock block) => 1 + ((int?)block.Mutation?.Attribute("elseif") ?? 0);

        private static bool HasValue(IBlock block) => (string)block.Mutation?.Attribute("value") == "1";

        private static IEnumerable<string> Arguments(IBlock block) =>
            block.Mutation?.Elements("arg").Select(arg => (string)arg.Attribute("name")) ?? Enumerable.Empty<string>();

        private static double ToNumber(object value) => value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);

        private static bool Compare(string op, object a, object b)
        {
            if (op == "EQ") return Equals(a, b);
            if (op == "NEQ") return !Equals(a, b);
            int order = Comparer<object>.Default.Compare(a, b);
            return op == "LT" ? order < 0 : op == "LTE" ? order <= 0 : op == "GT" ? order > 0 : order >= 0;
        }

        private static object CallProcedure(IBlock call, Context context)
        {
            var procedure = context.Functions[(string)call.Mutation.Attribute("name")];
            // The procedure's arguments are its only local variables; the rest are global.
            var scope = new Context(context.Parent ?? context);
            int i = 0;
            foreach (var name in Arguments(procedure)) scope.Variables[name] = call.Input("ARG" + i++, context);
            try
            {
                procedure.Run("STACK", scope);
            }
            catch (ReturnException exception)
            {
                return exception.Value;
            }
            return procedure.Input("RETURN", scope);
        }

        private static SyntaxNode Procedure(IBlock block, Context context)
        {
            var body = block.Body("STACK", context);
            if (block.Type == "procedures_defreturn") body = body.AddStatements(ReturnStatement(block.Code("RETURN", context, Null)));
            return MethodDeclaration(block.Type == "procedures_defreturn" ? IdentifierName("dynamic") : PredefinedType(Token(SyntaxKind.VoidKeyword)), IBlock.Name(block.Fields["NAME"]))
                .AddParameterListParameters(Arguments(block).Select(name => Parameter(Identifier(IBlock.Name(name))).WithType(IdentifierName("dynamic"))).ToArray())
                .WithBody(body);
        }

        private static ExpressionSyntax ProcedureCall(IBlock call, Context context) =>
            InvocationExpression(IdentifierName(IBlock.Name((string)call.Mutation.Attribute("name"))))
                .AddArgumentListArguments(Arguments(call).Select((_, i) => Argument(call.Code("ARG" + i, context, Null))).ToArray());

        private static ExpressionSyntax Binary(IBlock block, Context context, ExpressionSyntax fallback) =>
            BinaryExpression(Operators[block.Fields["OP"]], Parenthesize(block.Code("A", context, fallback)), Parenthesize(block.Code("B", context, fallback)));

        private static ExpressionSyntax Call(string method, params ExpressionSyntax[] arguments) =>
            InvocationExpression(ParseExpression(method)).AddArgumentListArguments(arguments.Select(Argument).ToArray());

        private static ExpressionSyntax Number(double value) => value < 0
            ? PrefixUnaryExpression(SyntaxKind.UnaryMinusExpression, Number(-value))
            : LiteralExpression(SyntaxKind.NumericLiteralExpression, Literal(value));

        // An operand that is itself an operation keeps its own order in parentheses (and -(-1)
        // does not read as --1).
        private static ExpressionSyntax Parenthesize(ExpressionSyntax expression) =>
            expression is BinaryExpressionSyntax or PrefixUnaryExpressionSyntax ? ParenthesizedExpression(expression) : expression;
    }
}
