/*
 * Keeps a PDF read as a Latin1 string and converts it back with Latin1, so each char becomes one
 * byte.
 */
using System.Text;
using System.IO;

namespace Dalrazo.Impresion;

public class PdfEnMemoria
{
	private readonly string contenido;

	public PdfEnMemoria(string p_contenido)
	{
		contenido = p_contenido;
	}

	public byte[] Contenido => Encoding.Latin1.GetBytes(contenido);

	public System.IO.Stream Stream()
	{
		return new MemoryStream(Contenido);
	}

	public void Guarda(string p_ruta)
	{
		File.WriteAllText(p_ruta, contenido, Encoding.Latin1);
	}
}
