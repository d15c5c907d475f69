/*
 * Sorts an int array in place into ascending order by recursive quicksort, taking each range's
 * first element as the pivot.
 */
namespace LanvoLor.BusinessLogic.Network.SortNodes
{
	public class QuickSort
	{
		public static void Ordenar(int[] vetor)
		{
			Ordenar(vetor, 0, vetor.Length - 1);
		}


		private static void Ordenar(int[] vetor, int inicio, int fim)
		{
			if (inicio < fim)
			{
				int c = Separar(vetor, inicio, fim);

				Ordenar(vetor, inicio, c - 1);
				Ordenar(vetor, c + 1, fim);
			}
		}

		private static int Separar(int[] vetor, int inicio, int fim)
		{
			int c = vetor[inicio];
			int i = inicio + 1, f = fim;

			while (i <= f)
			{
				if (vetor[i] <= c)
				{
					i++;
				}
				else if (c < vetor[f])
				{
					f--;
				}
				else
				{
					int troca = vetor[i];
					vetor[i] = vetor[f];
					vetor[f] = troca;
					i++;
					f--;
				}
			}
			// The loop ends with f on the last value not above the pivot, so moving the pivot
			// there leaves smaller-or-equal values left and larger ones right.
			vetor[inicio] = vetor[f];
			vetor[f] = c;

			return f;
		}
	}
}
