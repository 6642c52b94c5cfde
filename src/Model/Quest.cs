/*
 * Defines quest templates and the unit filter data that sits beside them. A Quest holds stages,
 * and each stage has conditions, a reward and text. Instantiate builds a concrete copy by running
 * every text field of the quest, its stages and their conditions through QuestParameters.Apply
 * with the given parameter values. Times, slot and obtain are copied unchanged. ParametrizedId
 * builds the identifier of such an instance from the template id and the parameter values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using ServiceMessages;
using Lanes;
using Model.Stats;
using InGame.Utils;

namespace Model
{
[DebuggerDisplay ("{id}({name})")]
public class Quest
{
	public string id;
	public string name;
	public string icon;
	public string filter;
	public float timeNext;
	public float timePass;

	public int slot;
	public string chain;
	public List<Stage> stages = new List<Stage> ();

	public enum Obtain
	{
		Default,
		Once,
		Never,
		First

	}

	public Obtain obtain = Obtain.Default;

	public List<QuestParameters.Type> parameters = new List<QuestParameters.Type>();

	internal Quest Instantiate (MetaContentParser content, PlayerProfileData profile, List<QuestParameter> parameters)
	{
		var quest = new Quest();
		
		quest.id = this.id;
		quest.name = QuestParameters.Apply (this.name, parameters,content,profile);
		quest.icon = QuestParameters.Apply (this.icon, parameters,content,profile);
		quest.filter = QuestParameters.Apply (this.filter, parameters,content,profile);
		quest.chain = QuestParameters.Apply (this.chain,parameters,content,profile);
		quest.timeNext = this.timeNext;
		quest.timePass = this.timePass;
		quest.slot = this.slot;
		quest.obtain = this.obtain;
		// ToList gives the instance its own list of the template's parameter types, so adding to
		// one list does not change the other.
		quest.parameters = this.parameters.Clone().ToList();
		// Each stage is rebuilt rather than reused, so the template's stages and conditions keep
		// their unparametrized text.
		quest.stages = this.stages.Select (queststage =>
		{
			var stage = new Stage();

			// Each condition is parametrized by Condition.Instantiate into a copy of its own.
			stage.conditions = queststage.conditions.Select(condition => condition.Instantiate(content, profile, parameters)).ToList();
			stage.reward = QuestParameters.Apply(queststage.reward,parameters,content,profile);
			stage.text = QuestParameters.Apply(queststage.text,parameters,content,profile);
			// Every text argument is parametrized separately, in the same order as in the
			// template.
			stage.textArgs = queststage.textArgs.Select(arg => QuestParameters.Apply(arg,parameters,content,profile)).ToList();

			return stage;
		} ).ToList();
		return quest;
	}

	public string ParametrizedId(List<QuestParameter> list)
	{
		// An empty list gives back the bare id. Otherwise the parameter values are appended
		// through TextUtils.FormatConvert, called with "(", ")" and "," as its arguments.
		return this.id + (list.Count <= 0 ? string.Empty : TextUtils.FormatConvert<QuestParameter>(list, param => param.value, "(", ")", ","));
	}

	public class Stage
	{
		[DebuggerDisplay ("{text}")]
		public List<Condition> conditions = new List<Condition> ();
		public string reward = string.Empty;
		public string text = string.Empty;
		public List<string> textArgs = new List<string> ();
	}

}

[DebuggerDisplay ("{id}")]
public class UnitFilter
{
	public string id;
	public string by_team = string.Empty;
	public string by_category = string.Empty;
	public string by_token = string.Empty;
	public string by_element = string.Empty;
	public string[] by_tags = new string[] { };


	public string team = string.Empty;
	public string category = string.Empty;
	public string token = string.Empty;
	public string element = string.Empty;
	public string name = string.Empty;
	public string level = string.Empty;
	public string auto_level = string.Empty;
	public string power_level = string.Empty;
}

}
