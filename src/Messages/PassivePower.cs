/*
 * Holds one passive power record (four strings and three string lists) and converts it between a
 * positional message, a database object keyed by field name, and a flat string dictionary with
 * prefixed keys. In the message form each list is written as a count followed by its items, in a
 * fixed field order that ParseFromMessage reads back in the same order, so the two methods must
 * change together. Copy clones an instance by serializing it into a fresh message and parsing that
 * back. Equals and GetHashCode cover all seven fields, comparing lists by element order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Persistence;

namespace Messages
{
	public class PassivePower : ServiceMessages.IMessage
	{
		// fields
		public string id = string.Empty;
		public string trigger = string.Empty;
		public List<string> attacker_tags = new List<string>();
		public List<string> enemy_tags = new List<string>();
		public string effect = string.Empty;
		public List<string> parameters = new List<string>();
		public string tidName = string.Empty;

		#region ServiceMessages.IMessage implementation

		/// <summary>
		/// Writes id, trigger, attacker count and items, enemy count and items, effect, parameters
		/// count and items, then tidName; for example attacker_tags ["a","b"] adds 2, "a", "b". A
		/// null list is written as count 0 with no items, so it parses back as an empty list.
		/// </summary>
		public void Serialize (ServiceMessages.Message message)
		{
			message.Add(id);
			message.Add(trigger);
			message.Add(attacker_tags == null ? 0 : attacker_tags.Count());
			if (attacker_tags != null)
			{
				foreach (string var in attacker_tags)
				{
					message.Add(var);
				}
			}
			message.Add(enemy_tags == null ? 0 : enemy_tags.Count());
			if (enemy_tags != null)
			{
				foreach (string var in enemy_tags)
				{
					message.Add(var);
				}
			}
			message.Add(effect);
			message.Add(parameters == null ? 0 : parameters.Count());
			if (parameters != null)
			{
				foreach (string var in parameters)
				{
					message.Add(var);
				}
			}
			message.Add(tidName);
		}

		/// <summary>
		/// Starts reading at position 0 of the message; the ref overload exists so a caller can
		/// read further values after this record.
		/// </summary>
		public void ParseFromMessage(ServiceMessages.Message message)
		{
			uint offset = 0;
			this.ParseFromMessage(message, ref offset);
		}

		/// <summary>
		/// On return offset points one past tidName, so reading can continue from there.
		/// </summary>
		public void ParseFromMessage (ServiceMessages.Message message, ref uint offset)
		{
			id = message.GetString(offset++);
			trigger = message.GetString(offset++);
			int attacker_tags_len = message.GetInt(offset++);
			// An existing list is reused but cleared, so items from an earlier parse do not
			// survive.
			if (attacker_tags == null)
			{
				attacker_tags = new List<string>();
			}
			else
			{
				attacker_tags.Clear();
			}
			// The uint counter is compared with the int count as long values, so a negative count
			// from the message runs the loop zero times.
			for (uint i = 0; i < attacker_tags_len; i++)
			{
				if (attacker_tags.Count > i)
				{
					attacker_tags[(int)i] = message.GetString(offset++);
				}
				else
				{
					attacker_tags.Add(message.GetString(offset++));
				}
			}
			int enemy_tags_len = message.GetInt(offset++);
			if (enemy_tags == null)
			{
				enemy_tags = new List<string>();
			}
			else
			{
				enemy_tags.Clear();
			}
			for (uint i = 0; i < enemy_tags_len; i++)
			{
				if (enemy_tags.Count > i)
				{
					enemy_tags[(int)i] = message.GetString(offset++);
				}
				else
				{
					enemy_tags.Add(message.GetString(offset++));
				}
			}
			effect = message.GetString(offset++);
			int parameters_len = message.GetInt(offset++);
			if (parameters == null)
			{
				parameters = new List<string>();
			}
			else
			{
				parameters.Clear();
			}
			for (uint i = 0; i < parameters_len; i++)
			{
				if (parameters.Count > i)
				{
					parameters[(int)i] = message.GetString(offset++);
				}
				else
				{
					parameters.Add(message.GetString(offset++));
				}
			}
			tidName = message.GetString(offset++);
		}

		#endregion

		/// <summary>
		/// The local arrays share the field names, so the fields are reached through this; unlike
		/// Serialize, this method needs all three lists to be non-null.
		/// </summary>
		public DatabaseObject ToDatabaseObject ()
		{
			DatabaseObject pm = new DatabaseObject();
			pm.Set("id", id);
			pm.Set("trigger", trigger);
			DatabaseArray attacker_tags = new DatabaseArray();
			this.attacker_tags.ForEach(o => attacker_tags.Add(o));
			pm.Set("attacker_tags", attacker_tags);
			DatabaseArray enemy_tags = new DatabaseArray();
			this.enemy_tags.ForEach(o => enemy_tags.Add(o));
			pm.Set("enemy_tags", enemy_tags);
			pm.Set("effect", effect);
			DatabaseArray parameters = new DatabaseArray();
			this.parameters.ForEach(o => parameters.Add(o));
			pm.Set("parameters", parameters);
			pm.Set("tidName", tidName);
			return pm;
		}

		/// <summary>
		/// The lists are emptied first. Keys absent from the database object leave the strings and
		/// the lists empty.
		/// </summary>
		public void FromDatabaseObject (DatabaseObject dbObject)
		{
			id = dbObject.GetString("id", string.Empty);
			trigger = dbObject.GetString("trigger", string.Empty);
			this.attacker_tags.Clear();
			this.enemy_tags.Clear();
			this.parameters.Clear();
			DatabaseArray attacker_tags = dbObject.GetArray("attacker_tags");
			if (attacker_tags != null)
			{
				for (int i = 0; i < attacker_tags.Count(); i++)
				{
					this.attacker_tags.Add(attacker_tags.GetString(i));
				}
			}
			DatabaseArray enemy_tags = dbObject.GetArray("enemy_tags");
			if (enemy_tags != null)
			{
				for (int i = 0; i < enemy_tags.Count(); i++)
				{
					this.enemy_tags.Add(enemy_tags.GetString(i));
				}
			}
			effect = dbObject.GetString("effect", string.Empty);
			DatabaseArray parameters = dbObject.GetArray("parameters");
			if (parameters != null)
			{
				for (int i = 0; i < parameters.Count(); i++)
				{
					this.parameters.Add(parameters.GetString(i));
				}
			}
			tidName = dbObject.GetString("tidName", string.Empty);
		}

		/// <summary>
		/// Each key is the prefix plus the field name; "!" marks that a record exists, and lists
		/// store their count under "name@n" and items under "name@0", "name@1" and so on. With
		/// prefix "p." and enemy_tags ["x"] it adds "p.enemy_tags@n" = "1" and "p.enemy_tags@0" =
		/// "x". Dictionary.Add throws if a key is already present, so two records need different
		/// prefixes.
		/// </summary>
		public void SerializeIntoStrDictionary (Dictionary<string, string> _dict, string _prefix = "")
		{
			_dict.Add(_prefix + "!", null);
			_dict.Add(_prefix + "id", id);
			_dict.Add(_prefix + "trigger", trigger);
			_dict.Add(_prefix + "attacker_tags@n", attacker_tags.Count.ToString());
			for (int i = 0; i < attacker_tags.Count; i++)
				_dict.Add(_prefix + "attacker_tags@" + i.ToString(), attacker_tags[i]);
			_dict.Add(_prefix + "enemy_tags@n", enemy_tags.Count.ToString());
			for (int i = 0; i < enemy_tags.Count; i++)
				_dict.Add(_prefix + "enemy_tags@" + i.ToString(), enemy_tags[i]);
			_dict.Add(_prefix + "effect", effect);
			_dict.Add(_prefix + "parameters@n", parameters.Count.ToString());
			for (int i = 0; i < parameters.Count; i++)
				_dict.Add(_prefix + "parameters@" + i.ToString(), parameters[i]);
			_dict.Add(_prefix + "tidName", tidName);
		}

		public static PassivePower DeserializeFromStrDictionary (Dictionary<string, string> _dict, string _prefix = "")
		{
			// A missing marker yields null; once the marker is present every other key must exist,
			// because the indexer throws KeyNotFoundException and int.Parse throws on a count that
			// is not a number.
			if (!_dict.ContainsKey(_prefix + "!")) return null;
			var inst = new PassivePower();
			inst.id = _dict[_prefix + "id"];
			inst.trigger = _dict[_prefix + "trigger"];
			int _attacker_tags_len = int.Parse(_dict[_prefix + "attacker_tags@n"]);
			inst.attacker_tags = new List<string>();
			for (int i = 0; i < _attacker_tags_len; i++)
			{
				inst.attacker_tags.Add(_dict[_prefix + "attacker_tags@" + i.ToString()]);
			}
			int _enemy_tags_len = int.Parse(_dict[_prefix + "enemy_tags@n"]);
			inst.enemy_tags = new List<string>();
			for (int i = 0; i < _enemy_tags_len; i++)
			{
				inst.enemy_tags.Add(_dict[_prefix + "enemy_tags@" + i.ToString()]);
			}
			inst.effect = _dict[_prefix + "effect"];
			int _parameters_len = int.Parse(_dict[_prefix + "parameters@n"]);
			inst.parameters = new List<string>();
			for (int i = 0; i < _parameters_len; i++)
			{
				inst.parameters.Add(_dict[_prefix + "parameters@" + i.ToString()]);
			}
			inst.tidName = _dict[_prefix + "tidName"];
			return inst;
		}

		public override bool Equals (object other)
		{
			var _o = other as PassivePower;
			if (_o == null) return false;
			// Returns true only when all seven fields match, with each list compared element by
			// element in order.
			return (!id.Equals(_o.id) || !trigger.Equals(_o.trigger) || !attacker_tags.SequenceEqual(_o.attacker_tags) || !enemy_tags.SequenceEqual(_o.enemy_tags) || !effect.Equals(_o.effect) || !parameters.SequenceEqual(_o.parameters) || !tidName.Equals(_o.tidName)) ? false:true;
		}

		public override int GetHashCode ()
		{
			// Lists are hashed through a comma join, so ["a,b"] and ["a","b"] hash alike; that is
			// allowed because Equals still tells them apart.
			int hash = 13;
			hash = (hash * 7) + id.GetHashCode();
			hash = (hash * 7) + trigger.GetHashCode();
			hash = (hash * 7) + string.Join(",", attacker_tags).GetHashCode();
			hash = (hash * 7) + string.Join(",", enemy_tags).GetHashCode();
			hash = (hash * 7) + effect.GetHashCode();
			hash = (hash * 7) + string.Join(",", parameters).GetHashCode();
			hash = (hash * 7) + tidName.GetHashCode();
			return hash;
		}

		public PassivePower Copy()
		{
			// The round trip through a message gives the copy its own lists, so changing them does
			// not affect this instance.
			ServiceMessages.Message msg = ServiceMessages.Message.Create("PassivePower");
			this.Serialize(msg);
			PassivePower newInst = new PassivePower();
			uint offset = 0;
			newInst.ParseFromMessage(msg, ref offset);
			return newInst;
		}
	}
}
