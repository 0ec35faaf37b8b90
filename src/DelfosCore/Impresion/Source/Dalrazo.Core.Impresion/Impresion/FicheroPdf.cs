/*
 * Pairs a print result object with its output file name, both stored only at construction.
 */
namespace Dalrazo.Impresion;

public class FicheroPdf
{
	/// @cond
	private readonly object objeto;
	private readonly string nombreDeFichero;

	public FicheroPdf(object p_objeto, string p_nombreDeFichero)
	{
		objeto = p_objeto;
		nombreDeFichero = p_nombreDeFichero;
	}
	/// @endcond
}
