/*
 * Spins every character of a UI Text around its own center. Update advances the angle and marks
 * the Text dirty, and the resulting mesh rebuild calls ModifyMesh, which rotates each glyph's six
 * vertices by that angle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextEffect : BaseMeshEffect
{
	Text _text;
	/// <summary>
	/// Cached on first access so GetComponent runs only once.
	/// </summary>
	public Text Text { get {return _text ?? (_text = GetComponent<Text>());}}


	// 変更する角度（sin、cosで使用）
	float angle = 50.0f;


	/// <summary>
	/// 頂点情報を書き換える
	/// </summary>
	public override void ModifyMesh(VertexHelper verts)
	{
		// 現在の頂点情報を取得
		var vertexList = new List<UIVertex>();
		verts.GetUIVertexStream(vertexList);

		// 頂点情報を書き換える
		modify(ref vertexList);

		// 現在の頂点情報をクリアして
		verts.Clear();

		// 書き換えた頂点情報を設定する
		verts.AddUIVertexTriangleStream(vertexList);
	}


	/// <summary>
	/// 頂点情報を書き換えていく
	/// </summary>
	void modify(ref List<UIVertex> vertexList)
	{
		// 文字数分繰り返す
		for (int i = 0, count = vertexList.Count; i < count; i += 6)
		{
			// 中央座標
			var center = Vector2.Lerp(vertexList[i].position, vertexList[i + 3].position, 0.5f);

			// 1文字につき6頂点あるので、その分繰り返す
			for (int j = 0; j < 6; j++)
			{
				// 6頂点
				var vertex = vertexList[i + j];

				// 中央座標からの相対距離
				var relativePosition = vertex.position - (Vector3)center;

				// 相対距離を回転する
				var pos = new Vector2(
					relativePosition.x * Mathf.Cos(angle * Mathf.Deg2Rad) - relativePosition.y * Mathf.Sin(angle * Mathf.Deg2Rad),
					relativePosition.x * Mathf.Sin(angle * Mathf.Deg2Rad) + relativePosition.y * Mathf.Cos(angle * Mathf.Deg2Rad)
				);

				// 回転した相対距離に中央座標を足して頂点情報に設定し直す
				vertex.position = pos + center;
				vertexList[i + j] = vertex;
			}
		}
	}


	void Update()
	{
		// The angle moves slowly, 10 degrees per second, in the band from 350 through 10, and
		// spins at 500 degrees per second everywhere else.
		if(angle <= 10.0f || angle >= 350.0f)
		{
			angle += Time.deltaTime * 10;
			angle %= 360;
		}
		else
		{
			angle += Time.deltaTime * 500;
			angle %= 360;

			// A fast step landing in the slow band is pulled back to 350, e.g. 349 plus 10 gives
			// 359, which becomes 350, so each slow pass starts there.
			if(angle <= 10.0f || angle >= 350.0f) angle = 350;
		}

		Text.SetAllDirty();
	}
}
