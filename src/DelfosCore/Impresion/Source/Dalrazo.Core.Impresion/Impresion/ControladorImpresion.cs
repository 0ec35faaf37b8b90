using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Dalrazo.Impresion;

public static class ControladorImpresion
{
	/// <summary>
	/// Genera un controlador de impresión equivalente a los parámetros indicados.
	/// </summary>
	/// <param name="p_uid">Cadena de conexión a la base de datos.</param>
	/// <param name="p_url">Url del servidor de impresión.</param>
	/// <param name="p_servidorReports">Nombre del servidor de impresión.</param>
	/// <returns>Un nuevo controlador de impresión.</returns>
	public static IControladorImpresion Obtener(string p_uid, string p_url, string p_servidorReports)
	{
		IControladorImpresion v_controlador;
		// The servlet needs both the URL and the server name; otherwise the returned controller
		// only traces the arguments and never invokes the callback.
		if(!string.IsNullOrEmpty(p_url) && !string.IsNullOrEmpty(p_servidorReports))
		{
			v_controlador = new ControladorImpresion11gDirecta(p_url, p_servidorReports, p_uid);
		}
		else
		{
			Trace.WriteLine(@"Advertencia: No se han indicado unos parametros de impresión válidos. No se imprimirá");

			v_controlador = new ControladorImpresionNula();
		}

		return v_controlador;
	}
}

/// <summary>
/// Calls the reports servlet with a GET whose query string carries the template, the connection
/// string and all parameters.
/// </summary>
public class ControladorImpresion11gDirecta: IControladorImpresion
{
	private readonly string url;
	private readonly string servidorReports;
	private readonly string uid;

	public ControladorImpresion11gDirecta(string p_url, string p_servidorReports, string p_uid)
	{
		url = p_url;
		servidorReports = p_servidorReports;
		uid = p_uid;
	}

	public void Imprime(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion p_destino, Action<string> p_accion)
	{
		string v_argumentos = DameArgumentos(p_plantilla, p_parametros, p_destino.Parametros);
		// The connection string travels escaped in the query, so its escaped form is what must be
		// masked before tracing or putting it in error messages.
		string v_argumentosTraza = string.IsNullOrEmpty(uid) ? v_argumentos : v_argumentos.Replace(CodificaParaUrl(uid), "****");

		Trace.WriteLine($"Imprimiendo: {v_argumentosTraza}");

		// url is used unchanged as the prefix; the arguments already begin with
		// /reports/rwservlet.
		string v_uri = $"{url}{v_argumentos}";

		string v_respuesta;
		try
		{
			v_respuesta = Invoca<string>("GET", v_uri, null, null, null, (p_resultado) => p_resultado, servidorReports);
		}
		catch(Exception e)
		{
			string v_mensaje = string.Format("Error al invocar el servidor de reports: {0}\n\n{1}", e.Message, v_argumentosTraza);
			Trace.WriteLine(v_mensaje);
			throw new Exception(v_mensaje, e);
		}

		// Callback failures are wrapped separately, so the message tells a failed call apart from
		// failed response handling.
		try
		{
			p_accion(v_respuesta);
		}
		catch(Exception ex)
		{
			string v_mensaje = $"Error al procesar la respuesta: {ex.Message}\n\n{v_argumentosTraza}";
			Trace.WriteLine(v_mensaje);
			throw new Exception(v_mensaje, ex);
		}
	}

	private string DameArgumentos(string p_plantilla, IDictionary<string, object> p_parametros, IDictionary<string, object> p_parametrosDestino)
	{
		//*******************
		// server     -  Nombre del Servidor Oracle Reports
		// report     -  Nombre del Fichero Report a obtener
		// userId     -  Cadena de conexión a la BB.DD
		// paramform  -  Indica entrada de parametros si "yes" Salta la página de entrada de parámetros que trae Oracle Reports por defecto, se debe indicar ""
		// desname    -  Nombre del fichero a guardar
		// destype    -  Destino del report (cache, file, ...)
		// desformat  -  Formato del report (html, pdf, rtf, xls, dif, ...)
		// batch      -- Indica si la llamada se ejecuta en modo batch o en modo servlet. El valor "yes" indica que se ejecutará en modo batch
		// 						Si el modo es batch es posible que la ejecución no se realice en el agrupador de Oracle, en ese caso hará falta indicar las propiedades
		// 						comContainerClass y comContainerArgs, para especificar la clase que realizará la ejecución y el comando que se realizará¨para ejecutar el report.
		const string v_plantilla = "/reports/rwservlet?server={0}&report={1}&userid={2}&{3}&{4}&copies=1";

		// With no template parameters string.Join yields an empty segment, and the query then
		// holds "&&".
		string v_comunes = string.Join("&", p_parametros.Select(p => string.Format("{0}={1}", CodificaParaUrl(p.Key), CodificaParaUrl(p.Value))));
		// Aggregate throws InvalidOperationException on an empty sequence, so every destination
		// must supply at least one parameter.
		string v_concretos = p_parametrosDestino.Select(p => string.Format("{0}={1}", CodificaParaUrl(p.Key), CodificaParaUrl(p.Value))).Aggregate((a, b) => a + "&" + b);

		return string.Format(v_plantilla, CodificaParaUrl(servidorReports), CodificaParaUrl(p_plantilla), CodificaParaUrl(uid), v_comunes, v_concretos);
	}

	static private T Invoca<T>(string p_metodo, string p_uri, IDictionary<string, string> p_cabecera, string p_datos, X509Certificate2 p_certificado, Func<string, T> p_conversor, string p_servidorReports)
	{
		HttpWebRequest v_solicitud = (HttpWebRequest)WebRequest.Create(p_uri);
		if(p_certificado != null)
		{
			v_solicitud.ClientCertificates.Add(p_certificado);
		}

		v_solicitud.Method = p_metodo;
		if(!p_metodo.Equals("get", StringComparison.OrdinalIgnoreCase))
		{
			v_solicitud.ContentType = @"application/x-www-form-urlencoded";
		}

		if(p_cabecera != null)
		{
			foreach(KeyValuePair<string, string> v_entrada in p_cabecera)
			{
				v_solicitud.Headers.Add(v_entrada.Key, v_entrada.Value);
			}
		}

		if(!string.IsNullOrEmpty(p_datos))
		{
			v_solicitud.ContentLength = Encoding.UTF8.GetByteCount(p_datos);

			using(StreamWriter v_escritor = new(v_solicitud.GetRequestStream()))
			{
				v_escritor.Write(p_datos);
				v_escritor.Flush();
				v_escritor.Close();
			}
		}

		using WebResponse response = v_solicitud.GetResponse();
		string tipoContenido = "";
		if(response.ContentType != null)
		{
			// Drops parameters such as charset: "text/html; charset=UTF-8" becomes "text/html".
			tipoContenido = response.ContentType.Split(';')[0];
		}

		using StreamReader lector = new(response.GetResponseStream(), tipoContenido == "application/pdf" ? Encoding.Latin1 : Encoding.UTF8);

		string resultado = lector.ReadToEnd();

		// Only PDF and HTML bodies reach the converter; HTML is passed on so the destination can
		// read an error page. Any other type is treated as a failed job.
		switch(tipoContenido)
		{
			case "application/pdf":
				try
				{
					return p_conversor(resultado);
				}
				catch(Exception ex)
				{
					throw new ConversionRespuestaException("Error en el tratamiento de la respuesta." , resultado, ex);
				}

			case "text/html":
				try
				{
					return p_conversor(resultado);
				}
				catch(Exception ex)
				{
					throw new ConversionRespuestaException("Error en el tratamiento de la respuesta." , resultado, ex);
				}

			default:
				// The job queue is on the same scheme, host and port as the request.
				string v_servidor = new Uri(p_uri).GetLeftPart(UriPartial.Authority);
				Trace.WriteLine($"La impresión no ha generado un PDF. Ver la cola en: {v_servidor}/reports/rwservlet/showjobs?server={p_servidorReports}");
				throw new Exception($"La impresión no ha generado un PDF. Verifique la cola del servidor de Oracle Reports para obtener mas detalles:\n{v_servidor}/reports/rwservlet/showjobs?server={p_servidorReports}");
		}
	}

	internal static string CodificaParaUrl(object p_parametro)
	{
		// Only strings are escaped; other values go through Convert.ToString, which uses the
		// current culture (1.5 may become "1,5") and yields an empty string for null.
		if(p_parametro is string)
		{
			return Uri.EscapeDataString(p_parametro as string);
		}

		return Convert.ToString(p_parametro);
	}

	/// <summary>
	/// Keeps the raw response text so it can be inspected after the converter fails.
	/// </summary>
	[Serializable]
	public class ConversionRespuestaException: Exception
	{
		public string Respuesta { get; private set; }

		public ConversionRespuestaException()
		{
		}

		public ConversionRespuestaException(string message, string p_respuesta)
			: base(message)
		{
			Respuesta = p_respuesta;
		}

		public ConversionRespuestaException(string message, string p_respuesta, Exception inner)
			: base(message, inner)
		{
			Respuesta = p_respuesta;
		}

		protected ConversionRespuestaException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}

/// <summary>
/// Used when printing is not configured: traces what would have been printed and never calls
/// p_accion, so callers receive no result.
/// </summary>
public class ControladorImpresionNula: IControladorImpresion
{
	public ControladorImpresionNula()
	{
	}

	public void Imprime(string p_plantilla, IDictionary<string, object> p_parametros, IDestinoImpresion p_destino, Action<string> p_accion)
	{
		string v_argumentos = DameArgumentos(p_plantilla, p_parametros, p_destino.Parametros);

		Trace.WriteLine($"Impresión nula: {v_argumentos}");
	}

	static private string DameArgumentos(string p_plantilla, IDictionary<string, object> p_parametros, IDictionary<string, object> p_parametrosDestino)
	{
		const string v_plantilla = "{0} {1} {2}";

		// Trace-only format; keys and values are not escaped.
		string v_comunes = string.Join(" ", p_parametros.Select(p => string.Format("{0}='{1}'", p.Key, p.Value)));
		// Aggregate throws here too when the destination has no parameters.
		string v_concretos = p_parametrosDestino.Select(p => string.Format("{0}={1}", p.Key, p.Value)).Aggregate((a, b) => a + " " + b);

		return string.Format(v_plantilla, p_plantilla, v_comunes, v_concretos);
	}
}
