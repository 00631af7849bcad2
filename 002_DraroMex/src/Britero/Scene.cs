/*
 * Wraps one UI page built from a prefab: CreateFromPrefab instantiates the root inactive and
 * records its parent, Enter parses an option string, attaches and shows the root and fires an
 * entry trigger, and Hide and Destroy undo this. Prefab names the page uses are remembered, so
 * Destroy can drop them from PrefabManager's cache. Coroutine helpers run on the root's first
 * MonoBehaviour, which Enter picks, so they do nothing before Enter and are stopped by Hide.
 * Static helpers search, clear and relayer child hierarchies, fill "str_"-named Text labels from
 * TextData, and wire buttons and toggles with sound effects.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Britero
{
	public class Scene
	{
	    /// <summary>
	    /// Signature for callbacks scheduled through DelayCall, which receive its JsonData
	    /// argument.
	    /// </summary>
	    public delegate void CommonFunction(JsonData data);
		public delegate void FuncNoParam();

		private GameObject m_rootObj = null;

	    public GameObject RootObject
		{
	        get { return m_rootObj; } 
			// Also refreshes m_anim from the new root's Animator, so assigning null clears the
			// animator as well.
			set { 
				m_rootObj = value;
				m_anim = (m_rootObj == null ? null : m_rootObj.GetComponent<Animator>());
			}
	    }
	    
		/// <summary>
		/// Set on each Enter; DelayCall, DelayCallFunc and CallNextFrame start their coroutines on
		/// it, and Hide stops them.
		/// </summary>
		public MonoBehaviour ScriptObject { get; private set; }

	    /// <summary>
	    /// Compared by SceneManager.FreeSceneGroup to choose which cached scenes to free.
	    /// </summary>
	    public string CacheGroupName { get; set; }
		
		/// <summary>
		/// Reference count kept by SceneManager for shared scenes; at zero the scene is exited
		/// after a page change.
		/// </summary>
		public int SharedCount { get; set; }
		
		/// <summary>
		/// Set by SceneManager when it frees a scene that is still showing; the next Hide clears it
		/// and destroys the scene.
		/// </summary>
		public bool IsDestroyAfterHide { get; set; }

		protected Animator m_anim;
		/// <summary>
		/// Key/value pairs from the last option string, rebuilt by every ParseOption call.
		/// </summary>
		protected Dictionary<string, string> m_options = new Dictionary<string, string>();

		/// <summary>
		/// Recorded by CreateFromPrefab; Enter reparents the root under it, so Enter needs a
		/// successful CreateFromPrefab first.
		/// </summary>
		private GameObject m_parent = null;
		private HashSet<string> m_prefabNames = new HashSet<string> ();
		
		public Scene ()
		{
	    }

	    /// <summary>
	    /// SceneManager calls this once, right after creating the instance by class name; the base
	    /// version builds nothing.
	    /// </summary>
	    public virtual GameObject Create ()
		{
	        return null;
	    }

		/// <summary>
		/// The "anim" option picks the entry trigger: "none" fires nothing, any other value is used
		/// as the trigger name, and no option fires "in". For example "anim=slide" fires "slide".
		/// No trigger fires unless the Animator is active and enabled.
		/// </summary>
		public virtual void Enter (string option, Dictionary<string, object> data)
		{
			ParseOption ( option );

			RootObject.transform.SetParent (m_parent.transform, false);
			RootObject.SetActive (true);
			
			if ( m_anim != null && m_anim.isActiveAndEnabled ) {
				if ( m_options.ContainsKey("anim") ) {
					string animState = m_options["anim"];
					if ( animState != "none" )
						m_anim.SetTrigger ( animState );
				} else {
					m_anim.SetTrigger ("in");
				}
			}
	        ScriptObject = RootObject.GetComponent<MonoBehaviour> ();
	    }

		public virtual void Exit ()
		{
			Hide();
	    }

	    /// <summary>
	    /// SceneManager calls this after the scene is entered and recorded, broadcasting
	    /// "EventAfterEnter" with a null argument.
	    /// </summary>
	    public virtual void AfterEnter ()
		{
	        EventSystem.Instance.TriggerEvent ("EventAfterEnter");
	    }

	    public virtual void OnLostTop (bool isHide)
		{

	    }

		public virtual void OnBecomeTop (bool needRefresh)
		{

		}

		public virtual void DidIn ()
		{

		}

		public virtual void DidOut ()
		{
			Hide ();
		}

		public virtual void Hide ()
		{
			if (RootObject != null)
			{
				// Only active objects are found, and only those whose direct parent is this root
				// are destroyed.
				GameObject[] nodesWithDestoryTag = GameObject.FindGameObjectsWithTag ( "DestoryWhenHide" );
				for(int i = 0; i < nodesWithDestoryTag.Length; ++i) {
					if(nodesWithDestoryTag[i].transform.parent.gameObject == RootObject) {
						GameObject.Destroy(nodesWithDestoryTag[i]);
					}
				}
				// Deactivating and unparenting the root keeps it cached for reuse; Enter attaches
				// it to its parent again.
				RootObject.SetActive (false);
                RootObject.transform.SetParent(null, false);
			}
	        if (ScriptObject != null)
			{
				ScriptObject.StopAllCoroutines ();
	        }
			// The flag is cleared before Destroy, so a later Hide does not destroy the scene a
			// second time.
			if ( IsDestroyAfterHide ) {
				IsDestroyAfterHide = false;
				Destroy ();
			}
	    }

		public virtual void Destroy ()
		{
	        if (RootObject != null)
			{
				GameObject.Destroy (RootObject);
				// Goes through the property setter, so m_anim is cleared too.
				RootObject = null;
	        }
	        // Drops every prefab name this scene loaded from PrefabManager's cache.
	        foreach (string prefabName in m_prefabNames)
			{
				PrefabManager.Instance.FreePrefab(prefabName);
	        }
	        m_prefabNames.Clear ();
	    }
		
		/// <summary>
		/// Returns null and leaves RootObject null when the prefab cannot be loaded; nothing is
		/// recorded in that case.
		/// </summary>
		protected GameObject CreateFromPrefab (GameObject parent, string name)
		{
			UnityEngine.Object prefabObj = PrefabManager.Instance.GetPrefab (name);
			if ( prefabObj != null )
			{
				RootObject = (prefabObj == null? null : GameObject.Instantiate (prefabObj) as GameObject);
				// AddButtonAction walks up to this tag to find the page's Animator.
				RootObject.tag = "RootObj";
				// Stays hidden until Enter attaches and activates it.
				RootObject.SetActive (false);
				
				UIEventController script = RootObject.GetComponent<UIEventController>();
				if ( script != null )
				{
					// Links the prefab's UIEventController back to this scene.
					script.Scene = this;
				}
				
				m_parent = parent;
				m_prefabNames.Add(name);
			}
			else
			{
				RootObject = null;
			}
			if ( RootObject != null )
				replaceText ( RootObject.transform );
			return RootObject;
		}

		/// <summary>
		/// Unlike CreateFromPrefab, the child is active at once and placed under the given parent;
		/// its prefab name is recorded so Destroy frees it.
		/// </summary>
		public GameObject InstantiatePrefab ( GameObject parent, string prefabName, bool isNeedReplaceText = true )
		{
			if (parent == null) {
				GameUtils.LogError("parent is null when instantiate prefab " + prefabName);
				return null;
			}
			
			GameObject newChild = null;
			UnityEngine.Object prefabObj = PrefabManager.Instance.GetPrefab (prefabName);
			if ( prefabObj != null )
			{
				newChild = GameObject.Instantiate (prefabObj) as GameObject;
				newChild.SetActive (true);
				newChild.transform.SetParent ( parent.transform, false );
				if ( !m_prefabNames.Contains(prefabName) ) m_prefabNames.Add(prefabName);
			}
			if ( newChild != null && isNeedReplaceText ) {
				replaceText ( newChild.transform );
			}

			return newChild;
		}
		
		/// <summary>
		/// Walks the whole subtree depth-first. A child named "str_title", for example, has its
		/// Text set from TextData.Instance["title"].
		/// </summary>
		private static void replaceText ( Transform root ) 
		{
			int cnt = root.childCount;
			for ( int i = 0; i < cnt; ++i ) 
			{
				Transform child = root.GetChild ( i );
				string childName = child.gameObject.name;
				if (!string.IsNullOrEmpty ( childName ) && childName.StartsWith ( "str_" )) 
				{
					Text textLabel = child.gameObject.GetComponent ( "Text" ) as Text;
					string keyName = childName.Substring(4);
					string content = TextData.Instance[keyName];
					// If the lookup returns "?" followed by the key, the label keeps its text with
					// "@" appended.
					if ( content != "?" + keyName )
					{
						textLabel.text = content;
					}
					else
					{
						textLabel.text = textLabel.text + "@";
					}
				}
				replaceText ( child );
			}
		}
		
		/// <summary>
		/// Tries Transform.FindChild first, then searches each child's subtree in order and returns
		/// the first match, or null.
		/// </summary>
		public static Transform FindChildRecursion ( Transform parent, string name )
		{
			Transform child = parent.FindChild ( name );
			if ( child == null )
			{
				int cnt = parent.childCount;
				for ( int i = 0; i < cnt; ++i ) 
				{
					Transform cc = parent.GetChild ( i );
					Transform target = FindChildRecursion ( cc, name );
					if ( target != null ) return target;
				}
				return null;
			}
			return child;
		}
		
		/// <summary>
		/// Tests the given transform itself first, then each ancestor up to the root; null if no
		/// tag matches.
		/// </summary>
		public static Transform FindParentWithTag ( Transform child, string tag )
		{
			if ( child.tag == tag ) return child;
			if ( child.parent != null ) return FindParentWithTag ( child.parent, tag );
			return null;
		}

		// Tips: Don't add multiple same button in a scene!
		protected void AddButtonAction (string buttonName, UnityAction action, bool playDefaultSfx = true)
		{
			// Searches from this scene's RootObject.
			AddButtonAction ( RootObject, buttonName, action, playDefaultSfx );
		}

		/// <summary>
		/// Finds the button by name anywhere under the parent; nothing happens if the object is
		/// missing.
		/// </summary>
		public static void AddButtonAction ( GameObject parent, string buttonName, UnityAction action, bool playDefaultSfx = true )
		{
			GameObject obj = FindChildObject ( parent, buttonName );
			if (obj != null) 
			{
				Button btn = obj.GetComponent <Button> ();
				AddButtonAction ( btn, action, playDefaultSfx );
			}
		}

		/// <summary>
		/// Existing listeners are removed first, so calling this again replaces the action rather
		/// than adding a second one.
		/// </summary>
		public static void AddButtonAction ( Button btn, UnityAction action, bool playDefaultSfx = true )
		{
			if (btn != null) 
			{
				btn.onClick.RemoveAllListeners ();
				btn.onClick.AddListener (() =>
				{
					if ( playDefaultSfx )
					{
						// A button named "btn_back" plays "back"; every other button plays
						// "click".
						if ( btn.name == "btn_back" )
						{
							AudioManager.Instance.PlaySoundEffect("back");
						}
						else
						{
							AudioManager.Instance.PlaySoundEffect("click");
						}
					}

					Transform rootTransform = Scene.FindParentWithTag ( btn.gameObject.transform, "RootObj" );
					if ( rootTransform != null )
					{
						Animator rootAnim = rootTransform.GetComponent <Animator>();
						if ( rootAnim != null )
						{
							// Clicks are ignored while the page's Animator is in "page_out" on
							// layer 0.
							if ( rootAnim.GetCurrentAnimatorStateInfo(0).IsName("page_out") )
							{
								return;
							}
						}
					}
					action.Invoke();
				});
			}
		}
		/// <summary>
		/// Adds a listener without removing old ones, so repeated calls stack; "tab" plays on every
		/// change, on or off.
		/// </summary>
		public static void AddToggleAction ( Toggle toggle, UnityAction<bool> action )
		{
			toggle.onValueChanged.AddListener ((bool b) =>
			{
				AudioManager.Instance.PlaySoundEffect("tab");
				
				if ( action != null ) action.Invoke (b);
			});
		}

		protected GameObject FindChildObject( string name )
		{
			return FindChildObject ( RootObject, name );
		}

		public static GameObject FindChildObject( GameObject parent, string name )
		{
			Transform childTrans = FindChildRecursion ( parent.transform, name );
			if ( childTrans == null )
				return null;
			else 
				return childTrans.gameObject;
		}
		
		/// <summary>
		/// A node named exceptionNodeName is skipped together with its subtree. The parent's own
		/// name is not matched, only its descendants.
		/// </summary>
		private static void FindAllChildrenWithNameInner( GameObject parent, string name, string exceptionNodeName, List<GameObject> objList )
		{
			if ( parent.name == exceptionNodeName ) return;
			
			int cnt = parent.transform.childCount;
			for ( int i = 0; i < cnt; ++i ) 
			{
				GameObject child = parent.transform.GetChild ( i ).gameObject;
				if ( child.name == name ) objList.Add ( child );
				FindAllChildrenWithNameInner ( child, name, exceptionNodeName, objList );
			}
		}
		
		public static List<GameObject> FindAllChildrenWithName( GameObject parent, string name, string exceptionNodeName = null )
		{
			List<GameObject> children = new List<GameObject> ();
			FindAllChildrenWithNameInner ( parent, name, exceptionNodeName, children );
			return children;
		}
		
		/// <summary>
		/// Destroys children by index from last to first.
		/// </summary>
		public static void RemoveAllChildren ( GameObject parent )
		{
			for ( int i = parent.transform.childCount - 1; i >= 0; --i ) 
			{
				GameObject cc = parent.transform.GetChild ( i ).gameObject;
				GameObject.Destroy ( cc );
			}
		}

		/// <summary>
		/// A child with the tag is destroyed with its whole subtree; other children are searched
		/// recursively.
		/// </summary>
		public static void RemoveChildrenWithTag ( GameObject parent, string tag )
		{
			for ( int i = parent.transform.childCount - 1; i >= 0; --i ) 
			{
				GameObject cc = parent.transform.GetChild ( i ).gameObject;
				if ( cc.tag == tag ) {
					GameObject.Destroy ( cc.gameObject );
				}
				else {
					RemoveChildrenWithTag( cc, tag );
				}
			}
		}

		/// <summary>
		/// Applies the layer to the object and to every descendant.
		/// </summary>
		public static void SetLayer( GameObject obj, int layer )
		{
			obj.layer = layer;
			for ( int i = 0; i < obj.transform.childCount; ++i ) 
			{
				GameObject child = obj.transform.GetChild ( i ).gameObject;
				SetLayer ( child, layer );
			}
		}

		static IEnumerator DelayedFunc ( float delaySeconds, CommonFunction func, JsonData parameters )
		{
			yield return new WaitForSeconds ( delaySeconds );
			func ( parameters );
		}
		
		//delay call the function
		public void DelayCall ( float delaySeconds, CommonFunction func, JsonData parameters = null )
		{
			// Does nothing if Enter has not yet set ScriptObject; a pending call is cancelled when
			// Hide stops the coroutines.
			if ( ScriptObject != null ) {
				ScriptObject.StartCoroutine ( DelayedFunc ( delaySeconds, func, parameters ) );
			}
		}

		static IEnumerator DelayedFuncNoParam ( float delaySeconds, FuncNoParam func )
		{
			yield return new WaitForSeconds ( delaySeconds );
			func ();
		}

		/// <summary>
		/// Runs the function at the end of the current frame, after rendering.
		/// </summary>
		static IEnumerator NextFrameFuncNoParam ( FuncNoParam func )
		{
			yield return new WaitForEndOfFrame ();
			func ();
		}

		/// <summary>
		/// Returns the started coroutine so the caller can stop it, or null when there is no
		/// ScriptObject.
		/// </summary>
		public Coroutine DelayCallFunc ( float delaySeconds, FuncNoParam func )
		{
			if ( ScriptObject != null ) {
				return ScriptObject.StartCoroutine ( DelayedFuncNoParam ( delaySeconds, func ) );
			}
			return null;
		}

		public void CallNextFrame ( FuncNoParam func )
		{
			if ( ScriptObject != null ) {
				ScriptObject.StartCoroutine ( NextFrameFuncNoParam ( func ) );
			}
		}

		/// <summary>
		/// For example "anim=in&amp;x=1" gives {anim: "in", x: "1"}. Empty segments and segments
		/// without "=" are skipped, and a repeated key keeps its last value. A null string leaves
		/// the options empty.
		/// </summary>
		protected void ParseOption ( string optionString )
		{
			m_options.Clear ();

			if (optionString == null)  return;
			
			string[] options = optionString.Split ( new char []{'&'}, StringSplitOptions.RemoveEmptyEntries );
			foreach ( string option in options )
			{
				if ( option.Contains ( "=" ) )
				{
					// Only the first two pieces are used, so "a=b=c" stores "b" under "a".
					string[] keyValue = option.Split ( new char[]{'='} );
					if ( m_options.ContainsKey ( keyValue[0] ) ) 
					{
						m_options[keyValue[0]] = keyValue[1];
					}
					else
					{
						m_options.Add ( keyValue[0], keyValue[1] );
					}
				}
			}
		}
	}
}
