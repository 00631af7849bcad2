/*
 * Keeps one lazily created Scene per class name and switches between them: ChangeToScene exits the
 * current page, enters the next and records it on a history stack that the GoBack and BackTo
 * methods pop and replay. PushScene and PopScene layer popups over the current page with a second
 * stack and tell the page below through OnLostTop and OnBecomeTop. Shared scenes carry a reference
 * count that each page change lowers and AddSharedScene raises; those still at zero are exited at
 * the end of the frame. The Free methods destroy cached scenes, deferring those still showing
 * until they hide.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Britero
{
	public class SceneManager
	{
		static SceneManager s_instance = null;
		/// <summary>
		/// Full-page and popup scenes, one instance per class name.
		/// </summary>
		Dictionary<string, Scene> m_cachedScenes = new Dictionary<string, Scene>();
		/// <summary>
		/// Overlay scenes that several pages can share, counted through Scene.SharedCount.
		/// </summary>
		Dictionary<string, Scene> m_cachedSharedScenes = new Dictionary<string, Scene>();
		/// <summary>
		/// Pages entered through ChangeToScene, with the most recent on top; each entry keeps the
		/// class name and option, not the data.
		/// </summary>
		Stack<SceneHistroy> m_histroy = new Stack<SceneHistroy> ();
		/// <summary>
		/// Popups pushed over CurrentScene, with the topmost on top.
		/// </summary>
		Stack<SceneHistroy> m_pushHistroy = new Stack<SceneHistroy> ();

		private SceneManager()
		{
		}

		public static SceneManager Instance 
		{ 
			get
			{
				if ( s_instance == null ) {
					s_instance = new SceneManager ();
				}
				return s_instance; 
			} 
		}
		
		public Scene CurrentScene {get; private set;}
		
		public Scene ExitingScene { get; set; }
		
		public Scene WaitingScene {get; private set;}
		
		/// <summary>
		/// Creates the instance by class name from the executing assembly, so the name must include
		/// its namespace. Create runs only on first request, and later calls return the cached
		/// instance.
		/// </summary>
		public Scene GetScene(string sceneClassName)
		{
			if (m_cachedScenes.ContainsKey (sceneClassName)) 
			{
				return m_cachedScenes[sceneClassName];
			}
			Scene scene = System.Reflection.Assembly.GetExecutingAssembly ().CreateInstance (sceneClassName) as Scene;
			scene.Create ();
			m_cachedScenes[sceneClassName] = scene;
			return scene;
		}
		
		/// <summary>
		/// Every call raises the count by one and enters the scene again, whether it was cached or
		/// new.
		/// </summary>
		public Scene AddSharedScene (string sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			Scene scene = null;
			if (m_cachedSharedScenes.ContainsKey (sceneClassName)) 
			{
				scene = m_cachedSharedScenes[sceneClassName];
			}
			else
			{
				scene = System.Reflection.Assembly.GetExecutingAssembly ().CreateInstance (sceneClassName) as Scene;
				scene.Create ();
				m_cachedSharedScenes[sceneClassName] = scene;
			}
			
			scene.SharedCount = scene.SharedCount + 1;
			scene.Enter (option, data);

			return scene;
		}

		/// <summary>
		/// Lowers each shared count by one, never below zero.
		/// </summary>
		private void ReleaseSharedScenes ()
		{
			foreach ( string key in m_cachedSharedScenes.Keys )
			{
				Scene scene = m_cachedSharedScenes[key];
				if ( scene.SharedCount > 0 ) scene.SharedCount--;
			}
		}
		
		/// <summary>
		/// Exits shared scenes whose count is still zero. Runs a frame after a page change, so a
		/// scene the new page added again (count back to 1) stays shown.
		/// </summary>
		private void ExitUnusedSharedScenes ()
		{
			foreach ( string key in m_cachedSharedScenes.Keys )
			{
				Scene scene = m_cachedSharedScenes[key];
				if ( scene.SharedCount <= 0 ) scene.Exit ();
			}
		}
		
		public void FreeAllSceneGroup()
		{
			// Keys are copied first because entries are removed while looping.
			foreach ( string key in new List<string>( m_cachedScenes.Keys ) )
			{
				Scene scene = m_cachedScenes [key];
				if ( scene != null )
				{
					if ( scene != CurrentScene && scene != ExitingScene )
					{
						scene.Destroy();
					}
					else 
					{
						// The current and exiting scenes are still in use, so they destroy
						// themselves on their next Hide.
						scene.IsDestroyAfterHide = true;
					}
				}
			}
			// Clearing the cache makes the next GetScene build fresh instances.
			m_cachedScenes.Clear ();
			
			foreach ( string key in new List<string>( m_cachedSharedScenes.Keys ) )
			{
				Scene scene = m_cachedSharedScenes [key];
				if ( scene != null && scene.SharedCount <= 0 )
				{
					scene.Destroy();
					m_cachedSharedScenes.Remove ( key );
				}
			}
			
			// Lets Unity release the assets whose prefab cache entries were just dropped.
			Resources.UnloadUnusedAssets ();
			GC.Collect ();
		}
		
		public void FreeSceneGroup ( string groupName )
		{
			foreach ( string key in new List<string>( m_cachedScenes.Keys ) )
			{
				Scene scene = m_cachedScenes [key];
				if ( scene != null && scene.CacheGroupName == groupName )
				{
					m_cachedScenes.Remove ( key );
					
					// An exiting scene that is already hidden will not hide again, so it is
					// destroyed now.
					if ( scene == ExitingScene && !scene.RootObject.activeSelf )
					{
						scene.Destroy();
					}
					else if ( scene != CurrentScene && scene != ExitingScene )
					{
						scene.Destroy();
					}
					else 
					{
						scene.IsDestroyAfterHide = true;
					}
				}
			}
			foreach ( string key in new List<string>( m_cachedSharedScenes.Keys ) )
			{
				Scene scene = m_cachedSharedScenes [key];
				if ( scene != null && scene.CacheGroupName == groupName && scene.SharedCount <= 0 )
				{
					scene.Destroy();
					m_cachedSharedScenes.Remove ( key );
				}
			}
			
			Resources.UnloadUnusedAssets ();
			GC.Collect ();
		}


		/// <summary>
		/// Order matters: the old page exits before shared counts drop, the next page enters and
		/// may claim shared scenes, and the leftovers are exited at the end of the frame. Finally
		/// the page is recorded in history, popups are cleared and AfterEnter fires.
		/// </summary>
		public void ChangeToScene(string sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			Scene nextScene = GetScene (sceneClassName);
			if (nextScene == null)
			{
				GameUtils.LogError ("scene class not found:" + sceneClassName);
				return;
			}
			
			if (CurrentScene != null)
			{
				ExitingScene = CurrentScene;
				CurrentScene.Exit ();
			}
			else
			{
				ExitingScene = null;
			}

			ReleaseSharedScenes ();

			nextScene.Enter (option, data);
			
			CurrentScene = nextScene;
			nextScene.CallNextFrame ( ExitUnusedSharedScenes );

			SceneHistroy histroy;
			histroy.sceneClassName = sceneClassName;
			histroy.option = option;
			m_histroy.Push(histroy);
			
			// ClearAllPushedScenes sets ExitingScene to each popup it pops, so the page that just
			// exited is restored afterwards.
			Scene exitingScene = ExitingScene;
			ClearAllPushedScenes ();
			ExitingScene = exitingScene;
			
			nextScene.AfterEnter ();
		}
		
		/// <summary>
		/// Pops the current entry and the one below, then ChangeToScene pushes that one again:
		/// history A,B,C becomes A,B with B shown. The data argument is not kept, so B gets null
		/// data.
		/// </summary>
		public void GoBack() 
		{
			if ( m_histroy.Count < 2 ) return;
			
			m_histroy.Pop ();
			SceneHistroy histroy = m_histroy.Pop ();
			
			ChangeToScene (histroy.sceneClassName, histroy.option);
		}
		
		/// <summary>
		/// Pops entries down to and including the newest one for the class, then ChangeToScene
		/// records it again. A null option reuses the stored one. If no entry matches, the whole
		/// history is emptied.
		/// </summary>
		public void BackToScene ( string sceneClassName, string option = null, Dictionary<string, object> data = null )
		{
			while ( m_histroy.Count > 0 ) 
			{
				SceneHistroy histroy = m_histroy.Pop ();
				if ( histroy.sceneClassName == sceneClassName ) {
					ChangeToScene (sceneClassName, option == null ? histroy.option : option, data);
					return;
				}
			}
			ChangeToScene (sceneClassName, option, data);
		}

		/// <summary>
		/// Replaces the newest history entry with the new page; needs at least two entries.
		/// </summary>
		public void GoBackAndChangeToScene(string sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			if (m_histroy.Count < 2) return;
			
			m_histroy.Pop ();
			ChangeToScene (sceneClassName, option, data);
		}

		/// <summary>
		/// Unlike BackToScene, the matching entry stays and the new page is pushed above it. If
		/// nothing matches, the history is emptied.
		/// </summary>
		public void BackToAndChangeToScene(string backToSceneClassName, string sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			while (m_histroy.Count > 0) 
			{
				if ( m_histroy.Peek().sceneClassName == backToSceneClassName )
					break;
				m_histroy.Pop ();
			}
			ChangeToScene (sceneClassName, option, data);
		}

		/// <summary>
		/// Needs at least one name: all but the last are pushed as history entries without being
		/// entered, and the last is shown. Back to A with [X,Y,Z] leaves history A,X,Y,Z with Z
		/// shown.
		/// </summary>
		public void BackToAndChangeToScene(string backToSceneClassName, List<string> sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			while (m_histroy.Count > 0) 
			{
				SceneHistroy histroy = m_histroy.Peek();
				if ( histroy.sceneClassName == backToSceneClassName )
					break;
				m_histroy.Pop ();
			}

			for ( int i=0; i<sceneClassName.Count-1; ++i ) {
				SceneHistroy histroy;
				histroy.sceneClassName = sceneClassName[i];
				histroy.option = option;
				m_histroy.Push(histroy);
			}

			ChangeToScene (sceneClassName[sceneClassName.Count-1], option, data);
		}

		public void ClearHistroy()
		{
			m_histroy.Clear ();
		}

		/// <summary>
		/// Stack.ToArray lists the newest entry first, so history A then B gives "B_A". The shared
		/// UIUtils.StringBuilder is emptied first.
		/// </summary>
		public string GetCurrentHistoryKey()
		{
			SceneHistroy[] historyArray = m_histroy.ToArray ();
			int len = historyArray.Length;
			UIUtils.StringBuilder.Remove (0, UIUtils.StringBuilder.Length);
			for ( int i=0; i<len; ++i ) {
				UIUtils.StringBuilder.Append(historyArray[i].sceneClassName);
				UIUtils.StringBuilder.Append( i == len-1 ? string.Empty : "_" );
			}
			GameUtils.Log ( "!!!!!!!!! history: " + UIUtils.StringBuilder.ToString () );
			return UIUtils.StringBuilder.ToString ();
		}

		
		/// <summary>
		/// Needs a current page. The new popup is entered before the scene below is told it lost
		/// the top, then recorded and sent AfterEnter.
		/// </summary>
		public Scene PushScene ( string sceneClassName, string option = null, Dictionary<string, object> data = null, 
		                         bool isBlurCurrentScene = true, bool isHideLowerPushScene = false )
		{
			if ( CurrentScene == null )
			{
				GameUtils.LogError ("Error when PushScene: no current scene.");
				return null;
			}

			if ( m_pushHistroy.Count > 0 ) 
			{
				SceneHistroy topHistroy = m_pushHistroy.Peek();
				// Pushing the class already on top returns null and changes nothing.
				if ( topHistroy.sceneClassName.Equals(sceneClassName) )
				{
					return null;
				}
			}

			Scene scene = GetScene (sceneClassName);
			if (scene == null) 
			{
				GameUtils.LogError ("scene class not found:" + sceneClassName);
				return null;
			}

			UIUtils.SetMainCameraBlur ( true, !isBlurCurrentScene );
			scene.Enter (option, data);

			if ( m_pushHistroy.Count > 0 ) 
			{
				SceneHistroy topSceneHistroy = m_pushHistroy.Peek ();
				Scene topScene = GetScene (topSceneHistroy.sceneClassName);
				if (topScene != null) topScene.OnLostTop (isHideLowerPushScene);

			} else 
			{
				CurrentScene.OnLostTop (isHideLowerPushScene);
			}

			SceneHistroy histroy;
			histroy.sceneClassName = sceneClassName;
			histroy.option = option;
			m_pushHistroy.Push(histroy);

			scene.AfterEnter ();

			// Moves a shared "TopInfoBar" still in use to the last sibling so it stays above the
			// new popup.
			if (m_cachedSharedScenes.ContainsKey ("TopInfoBar")) 
			{
				Scene topBarScene = m_cachedSharedScenes["TopInfoBar"];
				if ( topBarScene.SharedCount > 0 ) 
				{
					topBarScene.RootObject.transform.SetAsLastSibling ();
				}
			}

			return scene;
	    }
	    
		/// <summary>
		/// Exits the topmost popup and passes the top role to the popup below, or to CurrentScene
		/// if none remain.
		/// </summary>
		public void PopScene (bool refreshBelowScene = false)
		{
			if ( CurrentScene == null )
			{
				GameUtils.LogError ("Error when PopScene: no current scene.");
				return;
			}
			
			if ( m_pushHistroy.Count < 1 ) return;
			
			SceneHistroy histroy = m_pushHistroy.Pop ();
			Scene topScene = GetScene ( histroy.sceneClassName );
			topScene.Exit ();
			UIUtils.SetMainCameraBlur ( false, false );

			// Marks the popped popup as exiting so the Free methods do not destroy it while its
			// Hide is pending.
			ExitingScene = topScene;

			if ( m_pushHistroy.Count > 0 ) 
			{
				SceneHistroy topSceneHistroy = m_pushHistroy.Peek ();
				Scene belowScene = GetScene ( topSceneHistroy.sceneClassName );
				if ( belowScene != null ) belowScene.OnBecomeTop (refreshBelowScene);
				
			} else 
			{
				CurrentScene.OnBecomeTop (refreshBelowScene);
			}
	    }
	    
		/// <summary>
		/// Each pop notifies the scene below, so every lower popup and finally CurrentScene
		/// receives OnBecomeTop.
		/// </summary>
		public void ClearAllPushedScenes ()
		{
			while ( m_pushHistroy.Count > 0 ) 
			{
				PopScene ();
			}
			m_pushHistroy.Clear ();
		}
		
		public bool HasPopUpScene ()
		{
			return m_pushHistroy.Count > 0 ;
		}

		/// <summary>
		/// The topmost popup if any, otherwise the current page.
		/// </summary>
		public Scene GetTopScene()
		{
			if (HasPopUpScene()) 
			{
				SceneHistroy histroy = m_pushHistroy.Peek();
				return GetScene(histroy.sceneClassName);
			}
			return CurrentScene;
		}

		/// <summary>
		/// Entered with an empty option, so its Animator gets the default "in" trigger; it is not
		/// recorded in either history.
		/// </summary>
		public void AddWaitingScene ( string waitingSceneName )
		{
			Scene scene = GetScene (waitingSceneName);
			if (scene == null) 
			{
				GameUtils.LogError ("scene class not found:" + waitingSceneName);
				return;
			}
			scene.Enter ( string.Empty, null );
			WaitingScene = scene;
		}

		/// <summary>
		/// Needs a prior AddWaitingScene. WaitingScene keeps its reference after exiting.
		/// </summary>
		public void RemoveWaitingScene ()
		{
			WaitingScene.Exit ();;
		}
	}
}
