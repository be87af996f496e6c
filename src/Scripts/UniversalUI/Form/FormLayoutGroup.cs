/*
 * Lays children out as a two-column form: even-index children are labels of labelWidth, odd-index
 * children are items of itemWidth, and every row is cellHeight tall. The input passes report a
 * fixed minimum and preferred size. SetLayoutHorizontal and SetLayoutVertical both go through
 * SetCellsAlongAxis, where the horizontal pass only takes control of anchors, position and size,
 * and the vertical pass places every child on both axes. startCorner mirrors the grid, and
 * startAxis chooses whether children fill rows or columns first.
 */
using System;

using UnityEngine;

namespace UI
{
	public class FormLayoutGroup : UnityEngine.UI.LayoutGroup
	{	
		public enum Corner
		{ 
		  UpperLeft = 0,
		  UpperRight = 1,
		  LowerLeft = 2,
		  LowerRight = 3
		}
		
		public enum Axis
		{
		  Horizontal = 0,
		  Vertical = 1,
		}
		
		[SerializeField] protected Corner m_StartCorner;
		[SerializeField] protected Axis m_StartAxis;
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		[SerializeField] protected float m_CellHeight = 100;

		[SerializeField] protected float m_LabelWidth = 100;
		[SerializeField] protected float m_ItemWidth = 100;

		private const Int32 COLUMN_COUNT = 2;

		protected FormLayoutGroup()
		{
		}

		#region Properties
		public Corner startCorner { get { return m_StartCorner; } set { SetProperty(ref m_StartCorner, value); } }
		public Axis startAxis { get { return m_StartAxis; } set { SetProperty(ref m_StartAxis, value); } }
		public Vector2 spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }
		public float cellHeight { get { return m_CellHeight; } set { SetProperty(ref m_CellHeight, value); } }

		public float labelWidth { get { return m_LabelWidth; } set { SetProperty(ref m_LabelWidth, value); } }
		public float itemWidth { get { return m_ItemWidth; } set { SetProperty(ref m_ItemWidth, value); } }
		#endregion

		#region Monobehaviour Methods
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			
			// Width is one label plus one item plus the gap: with no padding, 100 + 100 + 10 =
			// 210. Flexible width is -1.
			Single minWidth = padding.horizontal + labelWidth + itemWidth + spacing.x;
			SetLayoutInputForAxis(minWidth, minWidth, -1, 0);
		}
		
		public override void CalculateLayoutInputVertical()
		{
			// The 0.001 keeps exact divisions from rounding up: 4 children give ceil(1.999) = 2
			// rows, and 5 give ceil(2.499) = 3 rows.
			Int32 rowCount = Mathf.CeilToInt(rectChildren.Count / (Single)COLUMN_COUNT - 0.001f);

			// With 3 rows, cellHeight 100 and spacing 10, the height is the vertical padding plus
			// 3 * 110 - 10 = 320.
			Single minHeight = padding.vertical + (cellHeight + spacing.y) * rowCount - spacing.y;
			SetLayoutInputForAxis(minHeight, minHeight, -1, 1);
		}
		
		public override void SetLayoutHorizontal()
		{
			SetCellsAlongAxis(0);
		}
		
		public override void SetLayoutVertical()
		{
			SetCellsAlongAxis(1);
		}
		#endregion
		
		private void SetCellsAlongAxis(Int32 axis)
		{
			if(axis == 0)
			{
				// Only set the sizes when coming from the X axis.
				for(Int32 i = 0; i < rectChildren.Count; i++)
				{
					RectTransform rect = rectChildren[i];
					m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
					
					rect.anchorMin = Vector2.up;
					rect.anchorMax = Vector2.up;
					// Anchored to the top-left; even indices get labelWidth and odd indices get
					// itemWidth.
					rect.sizeDelta = new Vector2(((i  % COLUMN_COUNT) == 0) ? labelWidth : itemWidth, cellHeight);
				}
				return;
			}
			
			// 2 representing columns
			Int32 cellCountX = COLUMN_COUNT;
			Int32 cellCountY = Mathf.CeilToInt(rectChildren.Count / (Single)cellCountX - 0.001f);
		
			// UpperRight gives (1, 0), LowerLeft gives (0, 1) and LowerRight gives (1, 1), and a 1
			// mirrors that axis in the loop below.
			Int32 cornerX = (Int32)startCorner % 2;
			Int32 cornerY = (Int32)startCorner / 2;
				
			Int32 cellsPerMainAxis, actualCellCountX, actualCellCountY;
			// Horizontal fills two children per row. Vertical fills each column with cellCountY
			// children, so with 5 children (3 rows), child 3 lands in column 1, row 0.
			if(startAxis == Axis.Horizontal)
			{
				cellsPerMainAxis = cellCountX;
				actualCellCountX = Mathf.Clamp(cellCountX, 1, rectChildren.Count);
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(rectChildren.Count / (Single)cellsPerMainAxis));
			}
			else
			{
				cellsPerMainAxis = cellCountY;
				actualCellCountY = Mathf.Clamp(cellCountY, 1, rectChildren.Count);
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(rectChildren.Count / (Single)cellsPerMainAxis));
			}
			
			Vector2 requiredSpace = new Vector2(labelWidth + (actualCellCountX - 1) * (itemWidth + spacing.x), actualCellCountY * cellHeight + (actualCellCountY - 1) * spacing.y);
			Vector2 startOffset = new Vector2(GetStartOffset(0, requiredSpace.x), GetStartOffset(1, requiredSpace.y));
			
			for(Int32 i = 0; i < rectChildren.Count; i++)
			{
				Int32 positionX, positionY;
				if(startAxis == Axis.Horizontal)
				{
					positionX = i % cellsPerMainAxis;
					positionY = i / cellsPerMainAxis;
				}
				else
				{
					positionX = i / cellsPerMainAxis;
					positionY = i % cellsPerMainAxis;					
				}
			
				if(cornerX == 1)
					positionX = actualCellCountX - 1 - positionX;
			
				if(cornerY == 1)
					positionY = actualCellCountY - 1 - positionY;
			
				// Column 1 starts after the label width plus the gap. Width here follows the
				// column rather than the index, and it replaces the size set in the horizontal
				// pass.
				SetChildAlongAxis(rectChildren[i], 0, startOffset.x + (labelWidth + spacing.x) * positionX, (positionX == 0) ? labelWidth : itemWidth );
				SetChildAlongAxis(rectChildren[i], 1, startOffset.y + (cellHeight + spacing.y) * positionY, cellHeight);
			}
		}
	} 
}
