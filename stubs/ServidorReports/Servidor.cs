// Sustituto de Oracle Reports Server: no es el servidor real, sino uno pequeño para las pruebas y el ejemplo.
// Atiende GET /reports/rwservlet en una dirección local y genera cada report como un PDF de una página
// con el nombre del report y sus parámetros (salvo userid). Uso: <dirección> <nombre del servidor> <carpeta de la cola de impresoras>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ServidorReports;

/// <summary>
/// Sustituto de Oracle Reports Server que atiende el rwservlet en una dirección local.
/// </summary>
public sealed class Servidor : IDisposable
{
    private readonly HttpListener escucha = new();
    private readonly string nombre;
    private readonly string cola;
    private volatile bool cerrado;

    /// <summary>
    /// Empieza a atender las peticiones en la dirección local indicada.
    /// </summary>
    /// <param name="p_direccion">Dirección local en la que se escucha, p. ej. http://127.0.0.1:8890/.</param>
    /// <param name="p_nombre">Nombre del servidor de reports.</param>
    /// <param name="p_cola">Carpeta en la que cada impresora deja sus trabajos.</param>
    public Servidor(string p_direccion, string p_nombre, string p_cola)
    {
        if(!new Uri(p_direccion).IsLoopback)
        {
            throw new ArgumentException("Solo se escucha en una dirección local", nameof(p_direccion));
        }

        nombre = p_nombre;
        cola = p_cola;
        escucha.Prefixes.Add(p_direccion);
        escucha.Start();
        new Thread(Escucha) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Arranca el servidor con los argumentos: dirección, nombre del servidor y carpeta de la cola de impresoras.
    /// </summary>
    public static void Main(string[] p_argumentos)
    {
        using var v_servidor = new Servidor(p_argumentos[0], p_argumentos[1], p_argumentos[2]);
        Console.WriteLine($"Sustituto de Oracle Reports Server '{p_argumentos[1]}' escuchando en {p_argumentos[0]}");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Deja de atender peticiones.
    /// </summary>
    public void Dispose()
    {
        cerrado = true;
        escucha.Close();
    }

    private void Escucha()
    {
        while(true)
        {
            HttpListenerContext v_contexto;
            try
            {
                v_contexto = escucha.GetContext();
            }
            catch(Exception) when(cerrado)
            {
                return;
            }

            using HttpListenerResponse v_respuesta = v_contexto.Response;
            string v_tipo = "text/html";
            string v_contenido;
            try
            {
                v_contenido = Atiende(v_contexto.Request, ref v_tipo);
            }
            catch(Exception ex)
            {
                v_contenido = PaginaDeError(ex.Message);
            }

            byte[] v_bytes = Encoding.Latin1.GetBytes(v_contenido);
            v_respuesta.ContentType = v_tipo;
            v_respuesta.OutputStream.Write(v_bytes);
        }
    }

    private string Atiende(HttpListenerRequest p_peticion, ref string p_tipo)
    {
        var v_parametros = p_peticion.QueryString;
        string v_report = v_parametros["report"];
        string v_destino = v_parametros["destype"];
        string v_fichero = v_parametros["desname"];

        if(p_peticion.HttpMethod != "GET" || p_peticion.Url.AbsolutePath != "/reports/rwservlet")
        {
            return PaginaDeError($"No se atiende {p_peticion.HttpMethod} {p_peticion.Url.AbsolutePath}");
        }

        if(v_parametros["server"] != nombre)
        {
            return PaginaDeError($"No se encuentra el servidor de reports {v_parametros["server"]}");
        }

        if(string.IsNullOrEmpty(v_report))
        {
            return PaginaDeError("No se ha indicado el report");
        }

        // The report is never run: the PDF only lists the report name and every query parameter
        // except userid, whereas Oracle Reports Server runs the report and uses userid to connect
        // to the database.
        string v_pdf = Pdf(new[] { v_report }.Concat(v_parametros.AllKeys.Where(p => p != "userid").Select(p => $"{p}={v_parametros[p]}")));
        switch(v_destino)
        {
            case "localfile":
                p_tipo = "application/pdf";
                return v_pdf;

            case "file":
                File.WriteAllText(v_fichero, v_pdf, Encoding.Latin1);
                return Pagina($"El report {v_report} se ha escrito en {v_fichero}");

            case "printer":
                // With destype=printer the job only becomes a numbered PDF in a subfolder of the
                // queue named by desname; Oracle Reports Server sends it to that printer.
                string v_carpeta = Directory.CreateDirectory(Path.Combine(cola, v_fichero)).FullName;
                string v_trabajo = Path.Combine(v_carpeta, $"{Directory.GetFiles(v_carpeta).Length + 1}.pdf");
                File.WriteAllText(v_trabajo, v_pdf, Encoding.Latin1);
                return Pagina($"El report {v_report} se ha enviado a la impresora {v_fichero}");

            default:
                return PaginaDeError($"Destino no admitido: {v_destino}");
        }
    }

    private static string Pagina(string p_cuerpo)
    {
        return $"<html><head><title>rwservlet</title></head><body>{p_cuerpo}</body></html>";
    }

    private static string PaginaDeError(string p_mensaje)
    {
        return Pagina($"<pre>{WebUtility.HtmlEncode(p_mensaje)}</pre>");
    }

    /// <summary>
    /// Compone un PDF de una página, sin comprimir y marcado como binario en su segunda línea, con una línea de texto por cada elemento.
    /// </summary>
    private static string Pdf(IEnumerable<string> p_lineas)
    {
        string v_texto = "BT /F1 10 Tf 14 TL 40 800 Td\n" +
            string.Concat(p_lineas.Select(p => $"({p.Replace(@"\", @"\\").Replace("(", @"\(").Replace(")", @"\)")}) Tj T*\n")) + "ET";
        string[] v_objetos =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {v_texto.Length} >>\nstream\n{v_texto}\nendstream"
        };

        var v_pdf = new StringBuilder("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
        var v_posiciones = new List<int>();
        for(int i = 0; i < v_objetos.Length; i++)
        {
            v_posiciones.Add(v_pdf.Length);
            v_pdf.Append($"{i + 1} 0 obj\n{v_objetos[i]}\nendobj\n");
        }

        int v_xref = v_pdf.Length;
        v_pdf.Append($"xref\n0 {v_objetos.Length + 1}\n0000000000 65535 f \n");
        v_posiciones.ForEach(p => v_pdf.Append($"{p:D10} 00000 n \n"));
        v_pdf.Append($"trailer\n<< /Size {v_objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{v_xref}\n%%EOF\n");

        return v_pdf.ToString();
    }
}
