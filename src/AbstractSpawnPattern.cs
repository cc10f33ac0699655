/*
 * Base for scripted spawn coroutines: Awake caches the BubblesHandler and GameManager singletons,
 * subclasses implement startAnimation and may override setDifficulty.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractSpawnPattern : MonoBehaviour {
	
	protected BubblesHandler bh;
	protected GameManager gameManager;
	
	protected int rows = -1;
	protected int currentRow = 1;
	
	void Awake(){
		bh = BubblesHandler.Instance;
		gameManager = GameManager.Instance;
	}

	public abstract IEnumerator startAnimation(GameMode mode);
	protected virtual void setDifficulty(){}
}
