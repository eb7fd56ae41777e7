/*
 * Base component for named configuration objects. It caches the name, its hash and the type chain.
 * In play mode the name and hash are computed once and reset by the setter; in edit mode they are
 * recomputed on every read, so renames show up. AssociatedTypes holds the concrete type and each
 * base type up to and including Config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LoG.Core.Injection;

namespace LoG
{
	public abstract class Config : MonoBehaviour
	{
		public string NameWithoutPrefix => name.RemoveStart(this.GetConfigNamePrefix());

		public HashSet<Type> AssociatedTypes
		{
			get
			{
				if (_associatedTypes == null)
				{
					_associatedTypes = new HashSet<Type>();
					Type type = GetType();
					while (type != null && type != typeof(Config))
					{
						_associatedTypes.Add(type);
						type = type.BaseType;
					}
					_associatedTypes.Add(type);
				}

				return _associatedTypes;
			}
		}

		public int NameHash
		{
			get
			{
				// Zero means "not yet computed", so a name whose hash is zero is rehashed on every
				// read.
				if (_nameHash == 0 || !Application.isPlaying)
				{
					_nameHash = name.GetHashCode();
				}

				return _nameHash;
			}
		}

		/// <summary>
		/// Hides the base name, so only access through a Config-typed reference uses the cache and
		/// resets the hash.
		/// </summary>
		public new string name
		{
			get
			{
				if (!Application.isPlaying || string.IsNullOrEmpty(_cachedName))
				{
					_cachedName = base.name;
				}

				return _cachedName;
			}
			set
			{
				_nameHash = 0;
				_cachedName = value;
				base.name = value;
			}
		}

		[NonSerialized] private string _cachedName = null;
		[NonSerialized] private int _nameHash = 0;
		[NonSerialized] private HashSet<Type> _associatedTypes = null;

		protected virtual void Reset()
		{
		}
	}
}
