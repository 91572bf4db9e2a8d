/*
 * Draws a wire grid in world space with immediate-mode GL lines after the camera has rendered, and
 * converts between world positions and grid cell coordinates. The grid starts at (startX, startY,
 * startZ) and each cell is smallStep wide. gridSizeX and gridSizeZ cells span the horizontal axes,
 * and gridSizeY extra layers are stacked upward. The line material is built on the first render
 * and reused after that.
 */
using UnityEngine;

public class GridOverview : MonoBehaviour
{
	
	/// <summary>
	/// 地图上网格数量
	/// </summary>
	public int gridSizeX = 40;
	
	/// <summary>
	/// 层数
	/// </summary>
	public int gridSizeY;
	
	/// <summary>
	/// 地图上网格数量
	/// </summary>
	public int gridSizeZ = 40;
	
	/// <summary>
	/// 网格间最小格子距离
	/// </summary>
	public float smallStep = 0.5f;
	
	/// <summary>
	/// 网格左下角点
	/// </summary>
	public float startX = -10.0f;
	
	/// <summary>
	/// 起始位置
	/// </summary>
	public float startY = 0.0f;
	
	/// <summary>
	/// 网格左下角点
	/// </summary>
	public float startZ = -10.0f;
	
	/// <summary>
	/// 小方格颜色
	/// </summary>
	private Color subColor = new Color(0, 0.5f, 0, 1);
	
	/// <summary>
	/// 位置偏移
	/// </summary>
	private float offsetY = 0;

	/// <summary>
	/// 线条间间隔
	/// </summary>
	public int linesIntervalInShow = 1;
	
	/// <summary>
	/// 是否显示小格子
	/// </summary>
	public bool showSub = true;


	public Vector2 GetGridPos(Vector3 truePos)
	{
		// The offset from the grid origin is divided by the cell size and truncated toward zero.
		// With startX -10 and smallStep 0.5, x = -8.7 gives 1.3 / 0.5 = 2.6, which becomes cell 2.
		// Points just below the origin also truncate to 0: x = -10.3 gives -0.6, which becomes 0.
		int gridPosX = (int)((truePos.x - startX) / smallStep);
		int gridPosZ = (int)((truePos.z - startZ) / smallStep);
		return new Vector2(gridPosX,gridPosZ);
	}

	public Vector3 GetTruePos(Vector2 gridPos)
	{
		float x = gridPos.x * smallStep + startX;
		float z = gridPos.y * smallStep + startZ;
		// Returns the cell's corner point with y fixed at 0, not the centre of the cell.
		return new Vector3(x,0,z);
	}

	private Material lineMaterial;
	
	void CreateLineMaterial()
	{
		if (!lineMaterial)
		{
			lineMaterial = new Material
				(
				"Shader \"Lines/Colored Blended\" {" +
				"SubShader { Pass { " +
				"    Blend SrcAlpha OneMinusSrcAlpha " +
				"    ZWrite Off Cull Off Fog { Mode Off } " +
				"    BindChannels {" +
				"      Bind \"vertex\", vertex Bind \"color\", color }" +
				"} } }"
				);
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
	
	// Will be called after all regular rendering is done
	void OnPostRender()
	{
		CreateLineMaterial();
		// Apply the line material
		lineMaterial.SetPass(0);
		
		GL.Begin(GL.LINES);

		if(showSub)
		{
			GL.Color(subColor);
			float endX = startX + gridSizeX * smallStep;
			float endY = startY + gridSizeY * smallStep;
			float endZ = startZ + gridSizeZ * smallStep;
			
			// Each layer j draws lines along X at every Z step and lines along Z at every X step.
			// linesIntervalInShow must be at least 1, or these loops never advance.
			for(int j=0; j<=gridSizeY; j+=linesIntervalInShow)
			{
				// 竖直格子
				for(int i=0; i<=gridSizeZ ; i+=linesIntervalInShow)
				{
					GL.Vertex3(startX, j * smallStep + offsetY, startZ + i * smallStep);
					GL.Vertex3(endX, j * smallStep + offsetY, startZ + i * smallStep);
				}
				
				for(int i=0; i<=gridSizeX ; i+=linesIntervalInShow)
				{
					GL.Vertex3(startX + i * smallStep, j * smallStep + offsetY, startZ);
					GL.Vertex3(startX + i * smallStep, j * smallStep + offsetY, endZ);
				}
			}
			
			// 垂直格子
			for(int j=0; j<=gridSizeZ; j+=linesIntervalInShow)
			{
				for(int i=0; i<=gridSizeX; i+=linesIntervalInShow)
				{
					GL.Vertex3(startX + i * smallStep, startY + offsetY, startZ + j * smallStep);
					GL.Vertex3(startX + i * smallStep, endY + offsetY, startZ + j * smallStep);
				}
			}
		}
		GL.End();
	}
}
