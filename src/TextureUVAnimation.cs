/*
 * Plays a sprite-sheet animation on this object's MeshRenderer by copying one tile of mTex at a
 * time into a separate texture that becomes the material's main texture. Start checks the material
 * and the sheet, sizes one tile and starts UpdateTex, which waits mStartTime and then shows a tile
 * every changeInterval through SetTilingTex. A LoopTimes of -1 cycles forever; otherwise full
 * passes over the sheet are counted. When mBack matches mTex in size, its alpha replaces each
 * tile's alpha.
 */
using UnityEngine;
using System.Collections;




	/// <summary>
	/// 在MainTexture使用横向或纵向进行序列动画。
	/// UV动画：
	/// 1、创建UV动画必须至少保证Texture的宽和高是2的N次方。
	/// 2、主要参数包括横向、纵向动画帧数；
	/// 3、开始的延时，动画的次数，播放完后是否消除；
	/// </summary>

[RequireComponent(typeof(MeshRenderer))]
public class TextureUVAnimation : MonoBehaviour {

	//背景纹理
	public Texture2D mBack;

	//表情所在图片
	public Texture2D mTex;
	//----------------------------------------------------------------
	public bool isDestroyMyself = true;
	public int LoopTimes = 1;
	int mLoopCount;
	public float mStartTime;
	//----------------------------------------------------------------
	public int mTilingsX = 1;
	public int mTilingsY = 1;

	public float changeInterval = 1.0f;
	int mTilingsCount = 0;
	int mTilingIndex = 0;
	//拆散图片的宽度
	int mTilingWidthPix;
	//拆散图片的高度
	int mTilingHeightPix;

	Texture2D mTargetTex;

	Material mMat;
	MeshRenderer mMR;
	void Start()
	{
		mMR = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		mMat = mMR.material;
		
		if(mMat == null)
		{
			Debug.LogError("mMat == null  fuckin fatal error !!!");
			enabled = false;
			return ;
		}
		
		if(mTex == null)
		{
			Debug.LogError("fatal error  no texture");
			enabled = false;
			return;
		}
		
		mMR.enabled = false;
		// Last valid tile index: a 4 by 2 sheet gives 7, so indices run from 0 to 7.
		mTilingsCount = mTilingsX * mTilingsY - 1;
		mTilingWidthPix = mTex.width / mTilingsX;
		mTilingHeightPix = mTex.height / mTilingsY;
		
		mTargetTex = new Texture2D(mTilingWidthPix, mTilingHeightPix);
		
		StartCoroutine(UpdateTex());
		
	}
	
	IEnumerator UpdateTex()
	{
		yield return new WaitForSeconds(mStartTime);
		
		while(LoopTimes == -1)
		{
			mMR.enabled = true;
			SetTilingTex(mTilingIndex);
			
			mTilingIndex++;
			if(mTilingIndex > mTilingsCount)
			{
				mTilingIndex = 0;
			}
			yield return new WaitForSeconds(changeInterval);
		}
		
		while(mLoopCount < LoopTimes)
		{
			mMR.enabled = true;
			SetTilingTex(mTilingIndex);
			mTilingIndex++;
			if(mTilingIndex > mTilingsCount)
			{
				mTilingIndex = 0;
				mLoopCount ++;
				// When the last pass ends, the object is destroyed if isDestroyMyself is set;
				// otherwise the while test ends the coroutine after the next wait, leaving the
				// final tile on screen.
				if(mLoopCount >= LoopTimes)
				{
					StopCoroutine("UpdateTex");
					if(isDestroyMyself)
					{
						Destroy(gameObject);
					}
				}
			}
			
			yield return new WaitForSeconds(changeInterval);
		}
		
	}
	
	void SetTilingTex(int index)
	{
		int v = index / mTilingsX;
		int h = index % mTilingsX;
		
		float fromX = (float)h / mTilingsX * mTex.width;
		// Tile rows count from the top but pixels count from the bottom: with a 256-high sheet of
		// 2 rows, row 1 starts at 256-128-128 = 0.
		float fromY = mTex.height - mTilingHeightPix - (float)v / mTilingsY * mTex.height;
		
		Color[] pixelArray = mTex.GetPixels((int)fromX, (int)fromY, mTilingWidthPix, mTilingHeightPix);
		
		if(mBack != null)
		{
			if(mBack.width == mTex.width && mBack.height == mTex.height)
			{
				Color[] pixelBackArray = mBack.GetPixels((int)fromX, (int)fromY, mTilingWidthPix, mTilingHeightPix);
				for(int i = 0 ; i < pixelArray.Length ; ++i)
				{
					pixelArray[i].a = pixelBackArray[i].a;
				}
			}
			else
			{
				Debug.LogError("BackTexture's size is not equal FrontTexture!");
			}
		}

		mTargetTex.SetPixels(0,0,mTilingWidthPix, mTilingHeightPix, pixelArray);
		mTargetTex.Apply();
		
		mMat.mainTexture = mTargetTex;
	}

	void OnDestroy()
	{
		Destroy(mTargetTex);
		Destroy(mMat);
	}


}
