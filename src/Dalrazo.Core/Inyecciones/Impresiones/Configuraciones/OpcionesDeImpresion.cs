namespace Dalrazo.Impresion.Configuraciones;

/// <summary>
/// Opciones de Impresion
/// </summary>
public class OpcionesDeImpresion
{
    /// <summary>
    /// La url del servicio de report que permite imprimir.
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// Server que tiene publicado el servicio de report.
    /// </summary>
    public string ServidorReports { get; set; }

    /// <summary>
    /// El usuario con el que se imprimirá el documento.
    /// </summary>
    public string Uid { get; set; }
}
