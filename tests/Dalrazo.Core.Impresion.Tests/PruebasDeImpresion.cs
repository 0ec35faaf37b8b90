using System.IO;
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

    private static string Texto(PdfEnMemoria p_pdf) => Encoding.ASCII.GetString(p_pdf.Contenido);

    [Fact]
    public void ImprimeAlbaranConYSinResultado()
    {
        PdfEnMemoria v_pdf = servidor.Controlador().ImprimeAlbaran("ALBARAN", "albaran", "01", "001", "V", "A", 4711, false, true, DestinosImpresion.Pdf());

        Assert.StartsWith("%PDF", Texto(v_pdf));
        Assert.Contains("(p_n_albaran_des=4711)", Texto(v_pdf));
        Assert.Contains("(p_imprimir_valorado=N)", Texto(v_pdf));
        Assert.Contains("(p_impreso_sn=S)", Texto(v_pdf));

        string v_fichero = Path.Combine(servidor.Carpeta, "albaran.pdf");
        servidor.Controlador().ImprimeAlbaran("ALBARAN", "albaran", "01", "001", "V", "A", 4712, null, null, (IDestinoImpresion)DestinosImpresion.Pdf(v_fichero));

        string v_texto = File.ReadAllText(v_fichero);
        Assert.Contains("(p_n_albaran_des=4712)", v_texto);
        Assert.Contains("(p_imprimir_valorado=S)", v_texto);
        Assert.Contains("(p_impreso_sn=N)", v_texto);
    }
}
