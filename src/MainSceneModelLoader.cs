/*
 * Loads character home models asynchronously under caller-given holders and tracks each one by an
 * integer handle. LoadModel registers an empty entry and returns its handle at once, and the
 * coroutine attaches the model later. A model unloaded before its load finishes is never cloned.
 * Visibility set before the model arrives is stored and applied when it does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainSceneModelLoader : MonoBehaviour
{
	private class ModelInstance
	{
		public GameObject Model;
		public bool IsVisible = true;
	}

	private int _instanceID = 0;
	private int NewInstanceID
	{
		get
		{
			this._instanceID++;
			// Handles count up from 1, and once the counter reaches int.MaxValue it returns 0 and
			// starts over.
			if (this._instanceID >= int.MaxValue)
			{
				this._instanceID = 0;
			}
			return this._instanceID;
		}
	}

	private Dictionary<int, ModelInstance> ModelsForInstanceIDs = new Dictionary<int, ModelInstance>();

	public int LoadModel(Transform modelHolder, int modelID)
	{
		int instanceID = this.NewInstanceID;
		this.ModelsForInstanceIDs.Add(instanceID, new ModelInstance());

		StartCoroutine(Load3DModel_IE(modelHolder, instanceID, modelID));
        return instanceID;
	}

	public bool UnloadModel(int modelInstanceID)
	{
		ModelInstance instance = null;
		
		bool success = this.ModelsForInstanceIDs.TryGetValue(modelInstanceID, out instance);
		if (success && instance != null)
		{
			if (instance.Model != null)
			{
				instance.Model.SetActive(false);
				Destroy(instance.Model);
			}
			this.ModelsForInstanceIDs.Remove(modelInstanceID);
		}
		// Reports whether the handle was known, whether or not a model had finished loading for
		// it.
		return success;
	}

	private IEnumerator Load3DModel_IE(Transform modelHolder, int instanceID, int modelID)
	{
		// For example, modelID 12 gives "Models_Characters/12/12_home/12_HomeModel".
		string modelPath = string.Format("Models_Characters/{0}/{0}_home/{0}_HomeModel", modelID);
		AssetBundleLoadAssetOperation<GameObject> op = AssetLoader.LoadAssetAsync<GameObject>(modelPath);
		yield return op;

		// The entry is gone if UnloadModel ran during the load, so nothing is cloned for it.
		if (!ModelsForInstanceIDs.ContainsKey(instanceID))
		{
			yield break;
		}

		GameObject newModel = op.CloneAssetFromAsyncOp<GameObject>();
		if (newModel != null)
		{
			// Passing false keeps the model's local transform relative to the holder, and the
			// layer is copied down the whole hierarchy so the model renders on the holder's layer.
			newModel.transform.SetParent(modelHolder, false);
			newModel.SetLayerRecursively(modelHolder.gameObject.layer);

			ModelsForInstanceIDs[instanceID].Model = newModel;
			newModel.SetActive(ModelsForInstanceIDs[instanceID].IsVisible);
		}
		yield break;
	}

	public void SetModelVisible(int modelInstanceID, bool visible)
	{
		ModelInstance instance = null;

		if (this.ModelsForInstanceIDs.TryGetValue(modelInstanceID, out instance) && instance != null)
		{
			instance.IsVisible = visible;
			if (instance.Model != null)
			{
				instance.Model.SetActive(visible);
			}
		}
	}
}
