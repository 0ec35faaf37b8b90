/*
 * Runs the controller against the stub Reports Server, which the ServidorDePruebas fixture starts
 * once and shares with every test in the class. The stub writes each query parameter except userid
 * as a text line such as (p_n_albaran_des=4711) in a one-page PDF, so the tests check what was
 * sent by searching the PDF text. Printer destinations leave numbered files under the fixture's
 * folder, which the tests also use for their own output files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Dalrazo.Impresion;
using Dalrazo.Impresion.Documentos;
using Xunit;

namespace Dalrazo.Core.Impresion.Tests;

/// <summary>
/// Pruebas de la impresión de documentos con el controlador directo contra el sustituto de Oracle Reports Server.
/// </summary>
public class PruebasDeImpresion : IClassFixture<ServidorDePruebas>
{
    private readonly ServidorDePruebas servidor;

    public PruebasDeImpresion(ServidorDePruebas p_servidor)
    {
        servidor = p_servidor;
    }

    /// <summary>
    /// ASCII turns the four high bytes of the PDF's second line into '?'; this is harmless because
    /// the parameter lines are plain ASCII.
    /// </summary>
    private static string Texto(PdfEnMemoria p_pdf) => Encoding.ASCII.GetString(p_pdf.Contenido);

    [Fact]
    public void ImprimeAlbaranConYSinResultado()
    {
        // The flags false and true become p_imprimir_valorado=N and p_impreso_sn=S.
        PdfEnMemoria v_pdf = servidor.Controlador().ImprimeAlbaran("ALBARAN", "albaran", "01", "001", "V", "A", 4711, false, true, DestinosImpresion.Pdf());

        Assert.StartsWith("%PDF", Texto(v_pdf));
        Assert.Contains("(p_n_albaran_des=4711)", Texto(v_pdf));
        Assert.Contains("(p_imprimir_valorado=N)", Texto(v_pdf));
        Assert.Contains("(p_impreso_sn=S)", Texto(v_pdf));

        string v_fichero = Path.Combine(servidor.Carpeta, "albaran.pdf");
        // With null for both flags, the assertions expect valorado=S and impreso=N. The cast gives
        // the destination the static type IDestinoImpresion. The return value is ignored, and the
        // PDF is read back from the file the stub wrote.
        servidor.Controlador().ImprimeAlbaran("ALBARAN", "albaran", "01", "001", "V", "A", 4712, null, null, (IDestinoImpresion)DestinosImpresion.Pdf(v_fichero));

        string v_texto = File.ReadAllText(v_fichero);
        Assert.Contains("(p_n_albaran_des=4712)", v_texto);
        Assert.Contains("(p_imprimir_valorado=S)", v_texto);
        Assert.Contains("(p_impreso_sn=N)", v_texto);
    }

    [Fact]
    public void ImprimeEtiquetaEnviaLasCopiasSoloSiHayMasDeUna()
    {
        string v_varias = Texto(servidor.Controlador().ImprimeEtiqueta("ETIQUETA", "etiqueta", "01", "001", "V", "A", 4711, false, 3, DestinosImpresion.Pdf()));
        string v_una = Texto(servidor.Controlador().ImprimeEtiqueta("ETIQUETA", "etiqueta", "01", "001", "V", "A", 4711, false, 1, DestinosImpresion.Pdf()));

        Assert.Contains("(p_n_albaran_des=4711)", v_varias);
        Assert.Contains("(P_N_COPIAS=3)", v_varias);
        // With one copy no P_N_COPIAS=1 line appears, so the parameter is only sent for more than
        // one copy.
        Assert.DoesNotContain("(P_N_COPIAS=1)", v_una);
    }

    [Fact]
    public void ImprimeFacturaOfertaYPedidoConSuNumero()
    {
        IControladorImpresion v_controlador = servidor.Controlador();

        Assert.Contains("(p_n_factura_des=301)", Texto(v_controlador.ImprimeFactura("FACTURA", "factura", "01", "001", "V", "F", 301, true, DestinosImpresion.Pdf())));
        Assert.Contains("(p_ofe_des=302)", Texto(v_controlador.ImprimeOferta("OFERTA", "oferta", "01", "001", "V", "O", 302, DestinosImpresion.Pdf())));
        Assert.Contains("(p_n_pedido_des=303)", Texto(v_controlador.ImprimePedido("PEDIDO", "pedido", "01", "001", "V", "P", 303, DestinosImpresion.Pdf())));
    }

    [Fact]
    public void LosDestinosDejanElPdfDondeIndican()
    {
        IControladorImpresion v_controlador = servidor.Controlador();
        var v_parametros = new Dictionary<string, object> { { "p_n_pedido_des", 7 } };
        string v_fichero = Path.Combine(servidor.Carpeta, "pedido.pdf");

        Assert.NotNull(v_controlador.Imprime("pedido", v_parametros, DestinosImpresion.Pdf(v_fichero)));
        Assert.Contains("(p_n_pedido_des=7)", File.ReadAllText(v_fichero));

        v_controlador.Imprime("pedido", v_parametros, DestinosImpresion.Impresora("almacen"));
        // The stub names each job by the count of files in the printer folder plus one; 1.pdf
        // holds only because no other test prints to almacen.
        Assert.Contains("(p_n_pedido_des=7)", File.ReadAllText(Path.Combine(servidor.Carpeta, "almacen", "1.pdf")));

        string v_guardado = Path.Combine(servidor.Carpeta, "guardado.pdf");
        PdfEnMemoria v_pdf = v_controlador.Imprime("pedido", v_parametros, DestinosImpresion.Pdf());
        v_pdf.Guarda(v_guardado);
        // %PDF-1.4 and its newline take bytes 0 to 8 and the second line's % is byte 9, so 10..14
        // covers the four marker bytes, which must reach Contenido unchanged.
        Assert.Equal(new byte[] { 0xE2, 0xE3, 0xCF, 0xD3 }, v_pdf.Contenido[10..14]);
        Assert.Equal(v_pdf.Contenido, File.ReadAllBytes(v_guardado));
    }

    [Fact]
    public void ImprimeDevuelveElResultadoPorDefectoOElDeLaFuncion()
    {
        IControladorImpresion v_controlador = servidor.Controlador();
        var v_parametros = new Dictionary<string, object> { { "p_n_pedido_des", 8 } };

        // For a printer destination, Imprime returns the given default, here both for a known
        // report and for one with no parameters. With a function, it returns that function applied
        // to the response text, whose first four characters are %PDF.
        Assert.Equal("impreso", v_controlador.Imprime("pedido", v_parametros, DestinosImpresion.Impresora("oficina"), "impreso"));
        Assert.Equal("impreso", v_controlador.Imprime("listado", new Dictionary<string, object>(), DestinosImpresion.Impresora("oficina"), "impreso"));
        Assert.Equal("%PDF", v_controlador.Imprime("pedido", v_parametros, DestinosImpresion.Pdf(), p_respuesta => p_respuesta.Substring(0, 4)));
    }

    [Fact]
    public void LosErroresLleganAlLlamadorConElMensajeDelServidor()
    {
        // The stub does not know the server name otro and answers with an error page. The
        // controller throws a message that starts with the document and includes the stub's text.
        var v_error = Assert.Throws<Exception>(() => servidor.Controlador("otro").ImprimeAlbaran("ALBARAN", "albaran", "01", "001", "V", "A", 1, null, null, DestinosImpresion.Pdf()));
        Assert.StartsWith("Error al imprimir albaran", v_error.Message);
        Assert.Contains("No se encuentra el servidor de reports otro", v_error.Message);

        // DireccionLibre binds a port and releases it, so nothing listens there and the request
        // itself fails.
        string v_sinServidor = ServidorDePruebas.DireccionLibre();
        v_error = Assert.Throws<Exception>(() => ControladorImpresion.Obtener("", v_sinServidor, "otro").ImprimeFactura("FACTURA", "factura", "01", "001", "V", "F", 1, null, DestinosImpresion.Pdf()));
        Assert.StartsWith("Error al imprimir la factura", v_error.Message);
        Assert.Contains("Error al invocar el servidor de reports", v_error.Message);

        using var v_otroServidor = new HttpListener();
        string v_url = ServidorDePruebas.DireccionLibre();
        v_otroServidor.Prefixes.Add(v_url + "/");
        v_otroServidor.Start();
        // This listener replies once with an empty text/plain body, which is neither a PDF nor the
        // stub's page. The error then names the showjobs URL for that server.
        v_otroServidor.GetContextAsync().ContinueWith(p_tarea =>
        {
            p_tarea.Result.Response.ContentType = "text/plain";
            p_tarea.Result.Response.Close();
        });
        v_error = Assert.Throws<Exception>(() => ControladorImpresion.Obtener("", v_url, "otro").ImprimePedido("PEDIDO", "pedido", "01", "001", "V", "P", 1, DestinosImpresion.Pdf()));
        Assert.Contains($"{v_url}/reports/rwservlet/showjobs?server=otro", v_error.Message);
    }

    [Fact]
    public void ElControladorNuloTrazaYNoImprime()
    {
        var v_traza = new StringWriter();
        var v_escucha = new TextWriterTraceListener(v_traza);
        Trace.Listeners.Add(v_escucha);
        try
        {
            // An empty server name yields the null controller. It returns null for a PDF
            // destination, writes to the trace and sends nothing, as the absent nula folder
            // confirms.
            IControladorImpresion v_controlador = ControladorImpresion.Obtener("usuario/clave@bd", servidor.Url, "");
            Assert.IsType<ControladorImpresionNula>(v_controlador);
            Assert.Null(v_controlador.ImprimeOferta("OFERTA", "oferta", "01", "001", "V", "O", 5, DestinosImpresion.Pdf()));
            v_controlador.ImprimeOferta("OFERTA", "oferta", "01", "001", "V", "O", 5, DestinosImpresion.Impresora("nula"));
            v_controlador.Imprime("listado", new Dictionary<string, object>(), DestinosImpresion.Impresora("nula"));
        }
        finally
        {
            // Trace.Listeners is process-wide, so the listener is removed even on failure, which
            // keeps it from capturing other tests' traces.
            Trace.Listeners.Remove(v_escucha);
        }

        Assert.Contains("Advertencia: No se han indicado unos parametros de impresión válidos", v_traza.ToString());
        Assert.Contains("Impresión nula: oferta", v_traza.ToString());
        Assert.False(Directory.Exists(Path.Combine(servidor.Carpeta, "nula")));
    }

    [Fact]
    public void ElDestinoIndicaSiDevuelveResultadoYDeQueTipo()
    {
        // A PDF destination declares a PdfEnMemoria result; a printer destination declares none
        // and has a null type.
        IDestinoImpresion v_pdf = DestinosImpresion.Pdf();
        IDestinoImpresion v_impresora = DestinosImpresion.Impresora("almacen");

        Assert.True(v_pdf.DevuelveResultadoProcesado);
        Assert.Equal(typeof(PdfEnMemoria), v_pdf.TipoDeResultadoProcesado);
        Assert.False(v_impresora.DevuelveResultadoProcesado);
        Assert.Null(v_impresora.TipoDeResultadoProcesado);
    }
}
