namespace Dalrazo.Impresion;

/// <summary>
/// Define los destinos de salida de las impresiones.
/// </summary>
public static class DestinosImpresion
{
	/// <summary>
	/// Destino PDF definido en la respuesta.
	/// </summary>
	/// <returns>Destino PDF definido por el servidor.</returns>
	public static DestinoImpresion<PdfEnMemoria> Pdf()
	{
		// No file name: the PDF comes back in the response as a PdfEnMemoria.
		return new DestinoPdfMemoria();
	}

	/// <summary>
	/// Destino fichero con el nombre indicado.
	/// </summary>
	/// <param name="p_fichero">Nombre del fichero de salida.</param>
	/// <returns>Destino fichero, del tipo indicado en <paramref name="p_fichero"/>.</returns>
	public static DestinoImpresion<FicheroPdf> Pdf(string p_fichero)
	{
		// The server writes the PDF under this name; the result holds the name and the response.
		return new DestinoPdf(p_fichero);
	}

	/// <summary>
	/// Destino impresora con el nombre indicado.
	/// </summary>
	/// <param name="p_impresora">Nombre de la impresora de salida.</param>
	/// <returns>Destino impresora, definido con la impresora <paramref name="p_impresora"/>.</returns>
	public static DestinoImpresion Impresora(string p_impresora)
	{
		// Printer output returns no processed result.
		return new DestinoImpresora(p_impresora);
	}
}
