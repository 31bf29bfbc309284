using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ProductionRule
{
	public string symbol;
	public float probabilityTotal;
	public float[] probabilities;
	public SymbolRange[][] productions;

	public SymbolRange[] GetProduction(float value)
	{
		value *= probabilityTotal;
		int index = 0;

		while (index < probabilities.Length - 1 && probabilities[index] < value)
		{
			value -= probabilities[index++];
		}

		return productions[index];
	}
};

public class GenerationRules
{
	Dictionary<string, ProductionRule> rules;

	public static GenerationRules FromResource(string path)
	{
		TextAsset textAsset = Resources.Load<TextAsset>(path);

		GenerationRules generationRules = new GenerationRules();
		generationRules.Parse(textAsset.text, path);

		return generationRules;
	}
	
	public void Parse(string input, string fileName)
	{
		List<ProductionRule> rules = new List<ProductionRule>();

		StringReader reader = new StringReader(input);

		int lineNo = 0;

		String line;

		while ((line = reader.ReadLine()) != null)
		{
			++lineNo;

			if (line.Length == 0)
			{
				continue;
			}
			else if (line.StartsWith("#"))
			{
				continue;
			}

			Debug.Assert(!line.StartsWith("\t"), fileName + "(" + lineNo + "): Unexpected indent.");

			ProductionRule rule = new ProductionRule();
			rule.symbol = line;

			List<SymbolRange[]> productions = new List<SymbolRange[]>();
			List<float> probabilities = new List<float>();

			line = reader.ReadLine();
			lineNo++;

			// Read production lines.
			while (!String.IsNullOrEmpty(line))
			{
				// Skip comment lines.
				if (line.StartsWith("#") || line.StartsWith("\t#"))
				{
					line = reader.ReadLine();
					lineNo++;
					continue;
				}

				Debug.Assert(line.StartsWith("\t"), fileName + "(" + lineNo + "): Expected indent.");

				float line_probability = 1f;

				string[] tokens = line.Trim().Split(' ');
				int tokenBase = 0;

				// Check if production has non-default probability.
				if (tokens[tokenBase][0] == '%')
				{
					// Can actually be float, not necessarily int.
					line_probability = float.Parse(tokens[tokenBase++].Substring(1), CultureInfo.InvariantCulture);
				}
				else
				{
					// default 1 already.
				}

				SymbolRange[] line_symbols = new SymbolRange[tokens.Length - tokenBase];

				for (int i = 0; i < line_symbols.Length; ++i)
				{
					int tokenIndex = tokenBase + i;

					// Multiple spaces would produce empty tokens.
					Debug.Assert(!String.IsNullOrEmpty(tokens[tokenIndex]), fileName + "(" + lineNo + "): Extraneous space after token " + tokenIndex);
					line_symbols[i].min = 1;
					line_symbols[i].max = 1;
					line_symbols[i].symbol = tokens[tokenIndex];

					int j = tokens[tokenIndex].IndexOf(':');

					if (j > 0)
					{
						line_symbols[i].symbol = tokens[tokenIndex].Substring(0, j);

						int k = tokens[tokenIndex].IndexOf('-', j);

						if (k < 0)
						{
							line_symbols[i].min = line_symbols[i].max = int.Parse(tokens[tokenIndex].Substring(j + 1));
						}
						else
						{
							line_symbols[i].min = int.Parse(tokens[tokenIndex].Substring(j + 1, k - j - 1));
							line_symbols[i].max = int.Parse(tokens[tokenIndex].Substring(k + 1));
							Debug.Assert(line_symbols[i].min >= 0 && line_symbols[i].max >= line_symbols[i].min, fileName + "(" + lineNo + "): Bad range in symbol definition '" + tokens[tokenIndex] + "'.");
						}
					}

				}

				productions.Add(line_symbols);
				probabilities.Add(line_probability);

				// Advance and continue.
				line = reader.ReadLine();
				lineNo++;
			}

			Debug.Assert(productions.Count > 0, fileName + "(" + lineNo + "): Rule must have at least one production.");

			rule.productions = productions.ToArray();
			rule.probabilities = probabilities.ToArray();
			rule.probabilityTotal = 0f;

			foreach (float p in rule.probabilities)
			{
				rule.probabilityTotal += p;
			}

			rules.Add(rule);
		}

		this.rules = new Dictionary<string, ProductionRule>(rules.Count);

		foreach (ProductionRule rule in rules)
		{
			this.rules.Add(rule.symbol, rule);
		}
	}

	public bool TryGetRule(string symbol, out ProductionRule rule)
	{
		return rules.TryGetValue(symbol, out rule);
	}

	public HashSet<string> GetTerminalSymbolsSet()
	{
		HashSet<string> terminalSet = new HashSet<string>();

		foreach (ProductionRule rule in this.rules.Values)
		{
			foreach (SymbolRange[] production in rule.productions)
			{
				foreach (SymbolRange symbol in production)
				{
					if (!rules.ContainsKey(symbol.symbol))
					{
						terminalSet.Add(symbol.symbol);
					}
				}
			}
		}

		return terminalSet;
	}

	public string[] GetTerminalSymbols()
	{
		HashSet<string> terminalSet = GetTerminalSymbolsSet();
		string[] ret = new string[terminalSet.Count];
		terminalSet.CopyTo(ret);

		return ret;

	}
}

// ProductionContext is a stateful representation of a production-in-progress.
// For theoretical reasons, the grammar does not track per-production state when
// deciding the productions associated with non-terminal symbols. But as a practical
// matter, during generation, we DO need to track the parsing state per-level.
public class ProductionContext
{
	public ProductionContext(SymbolRange[] prod)
	{
		production = prod;
		current = 0;
		produced = 0;
		toProduce = 0;
	}

	public string GetNextSymbol(System.Random rng)
	{
		while (current < production.Length)
		{
			if (produced == 0)
			{
				// First time parsing this symbol - select target number of tokens to produce.
				toProduce = rng.Next(production[current].min, production[current].max + 1);
			}

			if (produced >= toProduce)
			{
				// Completed production sequence of this token - advance.
				++current;
				produced = 0;
				continue;
			}
			else
			{
				// Bump counter and return the symbol representing this token.
				++produced;
				return production[current].symbol;
			}
		}

		return null; // Outside loop = completed production sequence of this level.
	}

	public SymbolRange[] production; // Describes full productions chain.
	public int current; // Which symbol range in this production we're currently parsing.
	public int toProduce; // How many tokens to produce for the current symbol this time.
	public int produced; // How many tokens we've produced for the current symbol so far.
};
