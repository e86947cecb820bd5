/*
 * A lazily created singleton that persists across scenes and runs one scene load at a time through
 * one of its SingleLoadingScreen transitions, refusing new requests until the current one
 * finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
	private static LoadingScreen _instance;

	public SingleLoadingScreen ktLoadingScreen;

	public SingleLoadingScreen kbLoadingScreen;

	public SingleLoadingScreen levelLoadingScreen;

	public static LoadingScreen instance
	{
		get
		{
			// Created on first access from the Resources prefab; DontDestroyOnLoad in Awake keeps
			// this reference valid across scene changes.
			if (_instance == null)
			{
				Object prefab = Resources.Load("Prefabs/LoadingScreen");
				GameObject clone = (GameObject) Instantiate(prefab);
				clone.name = prefab.name;

				_instance = clone.GetComponent<LoadingScreen>();
			}
			return _instance;
		}
	}

	public bool loading { get; private set; }

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool Load(string levelName)
	{
		if (loading)
		{
			return false;
		}

		loading = true;

		StartCoroutine(LoadCoroutine(levelName));

		return true;
	}

	private IEnumerator LoadCoroutine(string levelName)
	{
		// Names containing "level" stop the music, clear GameState.retry and use the level
		// transition. Other names pick one of the two remaining screens at random, since the int
		// Random.Range excludes its upper bound and returns 0 or 1.
		if (levelName.Contains("level"))
		{
			KingTongueMain.StopMusic();

			GameState.retry = false;

			yield return StartCoroutine(levelLoadingScreen.LoadCoroutine(levelName));
		}
		else
		{
			SingleLoadingScreen loadingScreen = Random.Range(0, 2) == 1 ? ktLoadingScreen : kbLoadingScreen;

			yield return StartCoroutine(loadingScreen.LoadCoroutine(levelName));
		}

		// Cleared only after the chosen transition's coroutine has finished.
		loading = false;
	}
}
