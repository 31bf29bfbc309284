/*
 * Expands an axiom with GenerationRules into terminal symbols lazily and depth-first, using a
 * stack of production contexts. The constructor or Reset picks one production of the axiom with a
 * random value. GetNextSymbol reads from the top context. It pushes a new context for any symbol
 * that has its own rule and pops contexts that are used up. It returns the first symbol without a
 * rule. An axiom with no rule yields nothing.
 */
using System;
using System.Collections.Generic;
public class SequenceProducer
{
    private Random rng;
    private GenerationRules rules;
    private Stack<ProductionContext> contextStack;
    public SequenceProducer(GenerationRules rules, string axiom, Random nrng = null)
    {
        // Without a supplied generator, an unseeded one is created, so results are not
        // reproducible.
        if (nrng == null)
        {
            rng = new Random();
        }
        else
        {
            rng = nrng;
        }
        this.rules = rules;
        this.contextStack = new Stack<ProductionContext>();

        ProductionRule rootRule;
        if (rules.TryGetRule(axiom, out rootRule))
        {
            contextStack.Push(new ProductionContext(rootRule.GetProduction((float)rng.NextDouble())));
        }
    }
    public void Reset(string axiom, Random nrng)
    {
        // Reset takes on the given generator and discards any partial expansion.
        this.rng = nrng;
        this.contextStack.Clear();
        ProductionRule rootRule;
        if (rules.TryGetRule(axiom, out rootRule))
        {
            contextStack.Push(new ProductionContext(rootRule.GetProduction((float)rng.NextDouble())));
        }
    }
    public string GetNextSymbol()
    {
        while (true)
        {
            // Null means the whole expansion has been consumed; callers that read past the end
            // receive null.
            if (contextStack.Count == 0) return null;
            ProductionContext context = contextStack.Peek();
            string symbol = context.GetNextSymbol(rng);
            if (symbol == null)
            {
                contextStack.Pop();
            }
            else
            {
                ProductionRule rule;
                // A symbol with its own rule is a nonterminal. Its chosen production is expanded
                // before the rest of the current one.
                if (rules.TryGetRule(symbol, out rule))
                {
                    contextStack.Push(new ProductionContext(rule.GetProduction((float)rng.NextDouble())));
                    continue;
                }
                else
                {
                    return symbol;
                }
            }
        }
    }
}
