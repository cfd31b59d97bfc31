using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// バナー画像をサーバー (GameConfig.ImageURL) から取得してキャッシュする。ParameterID はバナーから開く
/// 対象 (ガチャ ID など) で、一度読まれると消える
/// </summary>
public class BannerManager : SimpleSingleton<BannerManager>
{
	public int ParameterID;

	// A failed download keeps a null texture, so it is not fetched again.
	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	private List<string> downloading = new List<string>();

	public int GetParameterID()
	{
		int parameterID = ParameterID;
		ParameterID = 0;
		return parameterID;
	}

	/// <summary>
	/// False while the image is not there yet; an unknown URL starts its download.
	/// </summary>
	public bool GetTextureForURL(string url, out Texture2D texture)
	{
		if (!textures.TryGetValue(url, out texture) && !downloading.Contains(url))
		{
			StartCoroutine(Download_IE(url));
		}
		return texture != null;
	}

	public bool IsDownloading(string url)
	{
		return downloading.Contains(url);
	}

	IEnumerator Download_IE(string url)
	{
		downloading.Add(url);
		UnityWebRequest request = UnityWebRequest.Get(GameConfig.ImageURL + url);
		yield return request.SendWebRequest();

		Texture2D texture = null;
		if (string.IsNullOrEmpty(request.error) && request.responseCode == 200)
		{
			texture = new Texture2D(2, 2);
			texture.LoadImage(request.downloadHandler.data);
			texture.name = url;
		}
		textures[url] = texture;
		downloading.Remove(url);
	}
}
