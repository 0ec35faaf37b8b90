using System;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace Dalrazo.Impresion;

/// <summary>
/// Define el destino al que se enviará la impresión.
/// </summary>
/// <typeparam name="T">Tipo del resultado de la impresión.</typeparam>
public abstract class DestinoImpresion<T>: IDestinoImpresion<T>
{
	public abstract IDictionary<string, object> Parametros { get; }

	public abstract T ProcesarResultado(object p_resultado);
}

/// <summary>
/// Define el destino al que se enviará la impresión.
/// </summary>
public abstract class DestinoImpresion: IDestinoImpresion
{
	public abstract IDictionary<string, object> Parametros { get; }

	public abstract void ProcesarResultado(object p_resultado);
}

/// <summary>
/// Define la salida de impresión hacia la impresora indicada.
/// </summary>
public class DestinoImpresora: DestinoImpresion
{
	public string NombreImpresora { get; private set; }

	public DestinoImpresora(string p_nombreImpresora)
	{
		NombreImpresora = p_nombreImpresora;
	}

	/// <summary>
	/// A new dictionary is built on each access, so changes to the returned one do not persist.
	/// </summary>
	public override IDictionary<string, object> Parametros =>
		new Dictionary<string, object> { { "destype", "printer" }, { "desname", NombreImpresora } };

	/// <summary>
	/// A printer job returns nothing to the caller, so the response is ignored.
	/// </summary>
	public override void ProcesarResultado(object p_resultado)
	{
	}
}

/// <summary>
/// Define la salida de impresión hacia el pdf indicado.
/// </summary>
public class DestinoPdf: DestinoImpresion<FicheroPdf>
{
	public string NombreFichero { get; set; }

	public DestinoPdf(string p_nombreFichero)
	{
		NombreFichero = p_nombreFichero;
	}

	public override IDictionary<string, object> Parametros =>
		new Dictionary<string, object> { { "destype", "file" }, { "desname", NombreFichero }, { "desformat", "pdf" } };

	public override FicheroPdf ProcesarResultado(object p_resultado)
	{
		return new FicheroPdf(p_resultado, NombreFichero);
	}
}

/// <summary>
/// Define la salida de impresión al pdf devuelto en la respuesta.
/// </summary>
public class DestinoPdfMemoria: DestinoImpresion<PdfEnMemoria>
{
	/// <summary>
	/// With no desname, the PDF is expected back in the response body.
	/// </summary>
	public override IDictionary<string, object> Parametros =>
		new Dictionary<string, object> { { "destype", "localfile" }, { "desformat", "pdf" } };

	public override PdfEnMemoria ProcesarResultado(object p_resultado)
	{
		// Only string responses are accepted; Invoca always reads the body as text.
		if(!(p_resultado is string v_resultado))
		{
			throw new ArgumentException(@"No es un resultado válido", nameof(p_resultado));
		}

		HtmlDocument v_html = new();
		v_html.LoadHtml(v_resultado);

		// The servlet's error page has both head and body; a PDF parsed as HTML lacks them, so
		// either one missing counts as a PDF.
		bool v_esPdf =
			v_html.DocumentNode.SelectSingleNode(@"html/head") == null ||
			v_html.DocumentNode.SelectSingleNode(@"html/body") == null;

		if(v_esPdf)
		{
			return new PdfEnMemoria(v_resultado);
		}

		// The error text is expected inside a pre element; an HTML page without one ends in
		// InvalidOperationException.
		HtmlNode? v_error = v_html.DocumentNode.SelectSingleNode("//*/pre");

		if(v_error != null)
		{
			throw new Exception(v_error.InnerHtml);
		}

		throw new InvalidOperationException();
	}
}
