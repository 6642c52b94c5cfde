/*
 * Describes one quest condition as strings that may contain quest parameters. Instantiate returns
 * a copy in which each string field has been passed through QuestParameters.Apply, while id and
 * modes are copied unchanged. The numeric values are read from the strings each time they are
 * requested.
 */
using System;
using System.Diagnostics;
using Common;
using Lanes;
using System.Collections.Generic;
using ServiceMessages;
namespace Model
{
[DebuggerDisplay ("{id}")]
public class Condition
{
	public string id = string.Empty;
	/// <summary>
	/// Falls back to 1 when repeat_str is not an integer, for example when it is empty or still
	/// holds an unapplied parameter.
	/// </summary>
	public int repeat { get { int r; if (int.TryParse(this.repeat_str,out r)) return r; return 1;}}
	/// <summary>
	/// Reads as 0 when eval_last_str is not an integer, because TryParse sets e to 0 when it fails.
	/// </summary>
	public int eval_last {get {int e=0;int.TryParse(this.eval_last_str,out e);return e;}}
	public string repeat_str = "1"; 
	public string eval_last_str = string.Empty;
	public string trigger = string.Empty;
	public string target = string.Empty;
	public string with = string.Empty;
	public string without = string.Empty;
	public string contextExpression = string.Empty;
	/// <summary>
	/// By default the condition counts in the tutorial, ranked and casual flag modes.
	/// </summary>
	public EGameModeUtils.Flags modes = EGameModeUtils.Flags.Tutorial | EGameModeUtils.Flags.Ranked | EGameModeUtils.Flags.Casual;

	internal Condition Instantiate (MetaContentParser content, PlayerProfileData profile, List<QuestParameter> parameters)
	{
		var result = new Condition ();
		result.id = id;
		result.trigger = QuestParameters.Apply (trigger, parameters, content, profile);
		result.with = QuestParameters.Apply (with, parameters, content, profile);
		result.without = QuestParameters.Apply (without, parameters, content, profile);
		result.target = QuestParameters.Apply (target, parameters, content, profile);
		result.repeat_str = QuestParameters.Apply (repeat_str, parameters, content, profile);
		result.eval_last_str = QuestParameters.Apply(eval_last_str,parameters,content,profile);
		result.contextExpression = QuestParameters.Apply(contextExpression,parameters,content,profile);
		result.modes = modes;
		return result;
	}
}

}
