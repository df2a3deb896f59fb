using UnityEngine;
using System;

namespace Jigsaw
{
	[System.Serializable]
	public class RandomizePieces
	{
		Piece[] pieces;			// все детали для игры
		bool[,] table;			// таблица занятых ячеек стола (ячейка 8x8)
		
		int maskWidth;			// ширина маски с запасом
		int maskHeight;			// высота маски с запасом
		
		// параметры расположения по спирали
		int r;			// радиус расположения / постепенно растет
		int a;			// угол расположения
		
		// величины для анимации
		float time;		// задержка анимации
		float timeScale;

		public bool rotation = true;	// случайный поворот деталей
		public bool animate = true;		// анимация
		
		public void Randomize(Jigsaw jigsaw, Action onComplete) {
			bool blindProcess = false;
			bool randomAngle = rotation;

			// Adds 32 units of margin on each side around the mask so pieces keep clear of the
			// picture area.
			maskWidth = jigsaw.mask.width + 64;
			maskHeight = jigsaw.mask.height + 64;

			pieces = new Piece[jigsaw.pieces.Length];
			Array.Copy(jigsaw.pieces, pieces, jigsaw.pieces.Length);
			for(int t=0;t<4;t++) {
				// Each pass swaps every piece with a random one at or before it; the order sets
				// where each piece lands.
				for(int i=pieces.Length-1;i>0;i--) {
					int j = UnityEngine.Random.Range(0, i + 1);
					Piece swap = pieces[i]; pieces[i] = pieces[j]; pieces[j] = swap;
				}
			}			

			table = new bool[1024, 1024];

			// область маски на столе помечается как занятая

			for(int i=-maskWidth/2;i<=maskWidth/2;i+=8) {
				for(int j=-maskHeight/2;j<=maskHeight/2;j+=8) {
						Set(i, j);
				}
			}

			// параметры для расположения

			r = 384;	// радиус расположения
			a = 0;		// угол для расположения
#region RANDOM
			// Shorter animations for larger sets: 50 pieces give 1, clamped to 0.5; 250 pieces
			// give 0.2.
			timeScale = Mathf.Clamp(50f / pieces.Length, 0.2f, 0.5f);
			time = 0f;		// для анимации(время)
			float completionTime = 1f;	// время до завершения раскладки


			jigsaw.creator.Sort();
			foreach (Piece piece in pieces) {
				if(piece.isEdge) {		// крайние детали
					completionTime = Mathf.Max(completionTime, PutPiece(piece, randomAngle,  blindProcess )); 
					// Staggers start delays so the whole layout spans about 3 seconds whatever the
					// piece count.
					time += (2f / (pieces.Length / 1.5f));
			}	}
			foreach (Piece piece in pieces) {
				if(!piece.isEdge) {		// центральные детали
					completionTime = Mathf.Max(completionTime, PutPiece(piece, randomAngle, blindProcess));
					time += (2f / (pieces.Length / 1.5f));
			}	}
#endregion
			if(!blindProcess) {
				if (onComplete != null) {
					Tween.Delay(completionTime, onComplete)
						.Tags("jigsaw-game")
						.Start();
			}	}

			// Drops the large table and the copy once placement is done; the tweens hold their own
			// references.
			pieces = null;
			table = null;
		}
		

		float PutPiece(Piece piece, bool randomAngle, bool blind) {
			Bounds bounds = piece.pieceMesh.bounds;
			float offsetX = bounds.center.x * 100;		// смещение x
			float offsetY = bounds.center.y * 100;		// смещение y
			float sizeX = bounds.size.x * 100;			// ширина детали
			float sizeY = bounds.size.y * 100;			// высота детали

			int l = (int)(-sizeX / 2f + offsetX);		// левая сторона детали
			int rr = (int)(+sizeX / 2f + offsetX);		// правая сторона детали
			int d = (int)(-sizeY / 2f + offsetY);		// нижняя сторона детали
			int u = (int)(+sizeY / 2f + offsetY);		// верхняя сторона детали
			
			float ang = randomAngle ? UnityEngine.Random.Range(-180, 180) : 0;

			while (true)
			{
				// текущие координаты для проверок
				int x= (int)(Mathf.Cos(a * Mathf.Deg2Rad) * r);
				int y= (int)(Mathf.Sin(a * Mathf.Deg2Rad) * r);

				// A spot counts only when its centre lies beyond the mask rectangle; inner points
				// are skipped without checking cells.
				if (Mathf.Abs(x) > maskWidth / 2 || Mathf.Abs(y) > maskHeight / 2) // вне области маски
				{
					// Offsets are world units times 100; shifting right by 3 maps them to 8-unit
					// cells, and +512 centres origin in the 1024x1024 table, so a reach of about
					// 4096 units each way stays inside it. Example: x=-20 gives (-20>>3)+512 =
					// 509, since >> rounds toward minus infinity.
					int _x1 = (l + x >> 3) + 512;
					int _x2 = (rr + x >> 3) + 512;
					int _y1 = (d + y >> 3) + 512;
					int _y2 = (u + y >> 3) + 512;
					
					bool crossing = false;					// пересекаются
					for (int i = _x1; crossing == false && i < _x2; i++)
					{
						for (int j = _y1; crossing == false && j < _y2; j++)	// проверка уже занятых ячеек
						{
							if (table[i, j])
								crossing = true;
						}
					}

					if (!crossing)		// пересечений не нашлось
					{
						for (int i = _x1; i < _x2; i++) 
							for (int j = _y1; j < _y2; j++)		// занимаем пространство
								table[i, j] = true;

						//  расчет размещения
						Vector3 fromPos, toPos;
						if(blind) {
							fromPos= new Vector3(x / 100f, y / 100f, -1f);
							toPos= fromPos;
						} else {
							fromPos= piece.position;
							toPos = new Vector3(x / 100f, y / 100f, -1f);
						}
		
						toPos.z = piece.position.z;			// вертикальное положение детали
						piece.position = fromPos;
						piece.tr.localPosition = fromPos;
						piece.collider.enabled = false;
						piece.opacity = blind ? 0 : 1;

						if (animate)
						{
							Tween.Value(0.4f * timeScale, time).From(piece.position.z).To(-0.5f)
								.Target(piece)
								.Tags("move-z")
								.OnUpdate(delegate(float f)
							{
								if (piece != null)
								{
									// вертикальная анимация детали
									piece.position.z = f;
									fromPos.z = f;
									piece.tr.localPosition = piece.position;
									piece.UpdateZ();
								}
							}).OnComplete(delegate()
							{
								Tween.Value(1f * timeScale, 0f).From(0f).To(1f)
									.OnUpdate(delegate(float f)
								{
									// горизонтальное перемещение в выбранную точку стола
									if(blind) {
										piece.opacity = f;
									}

									// fromPos.z was kept in step with the lift, so this slide runs
									// at the lifted height while z moves toward toPos.z.
									Vector3 pos = (toPos - fromPos) * f + fromPos;
									
									if (piece != null)
									{
										piece.position = pos;
										piece.tr.localPosition = pos;
										piece.UpdateZ();
										
										if(blind) {
											piece.UpdateAngle((ang) % 360f);
										} else {
											// Turns from 0 toward the target angle along f; for
											// angles below 180 this is ang*f, and the modulo keeps
											// the result under 360.
											piece.UpdateAngle(((ang < 180f) ? ang * f : 360f - (360f - ang) * f) % 360f); 
										}
									}
								}).OnFinal(delegate()
								{
									piece.opacity = 1f;
									piece.collider.enabled = true;
									piece.Send2Back();
								}).Tags("jigsaw-game").Start();
							}).Tags("jigsaw-game").Start();
							
							// Lift, then slide, after this piece's start delay; the caller keeps
							// the largest of these as the finish time.
							return 0.4f * timeScale + 1f * timeScale + time;
						}
						else			// мгновенное размещение детали на столе
						{
							piece.opacity = 1f;
							piece.collider.enabled = true;
							piece.position = toPos;
							piece.tr.localPosition = toPos;
							piece.UpdateZ();
							piece.UpdateAngle((ang) % 360f);

							return 0f;
						}
					}
				}
				// The angle and radius are fields, so the next piece starts where this one stopped
				// and the spiral only grows: 90 steps of 4 degrees per turn, then the radius grows
				// by 8.
				a += 4;
				if (a >= 360)		// полный круг спирали
				{
					a -= 360;
					r += 8;
				}
			}
		}

		void Set(int x, int y) {
			table[(x >> 3) + 512, (y >> 3) + 512] = true;
		}

		bool Get(int x, int y) {
			return table[(x >> 3) + 512, (y >> 3) + 512];
		}
	}
}
