using System;
using System.Collections.Generic;

namespace Dalrazo.Impresion.Documentos;

/// <summary>
/// Utilidades para controlar impresiones.
/// </summary>
public static class UtilidadesImpresion
{
    #region Albaranes
    
    /// <summary>
    /// Imprime un albaran.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggalbtip_cod">El tipo de la serie del albarán.</param>
    /// <param name="p_n_albaran">El numero del albaran que se imprimirá.</param>
    /// <param name="p_imprimir_valorado">True si queres que se imprima todos los detalles con precios.</param>
    /// <param name="p_impreso_sn">Puede imprimirse albaranes ya impresos.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    public static void ImprimeAlbaran
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggalbtip_cod,
        int? p_n_albaran,
        bool? p_imprimir_valorado,
        bool? p_impreso_sn,
        IDestinoImpresion p_destino
    )
    {
        // The parameters are built before the try, so only failures raised by Imprime get the
        // albaran message.
        var parametros = ParametrosImprimeAlbaran(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggalbtip_cod, p_n_albaran, p_imprimir_valorado, p_impreso_sn);

        try
        {
            // p_plantilla picks the template handed to Imprime. p_opcion only travels inside the
            // dictionary under the key "p_plantilla". They are separate values and must not be
            // swapped.
            p_controlador.Imprime
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            // Every failure comes back as a plain Exception with a prefixed message. The original
            // type and stack trace survive only as InnerException, so callers cannot catch the
            // specific exception types Imprime throws.
            throw new Exception(string.Format("Error al imprimir albaran:\n{0}", ex.Message), ex);
        }
    }

    /// <summary>
    /// Imprime un albaran.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggalbtip_cod">El tipo de la serie del albarán.</param>
    /// <param name="p_n_albaran">El numero del albaran que se imprimirá.</param>
    /// <param name="p_imprimir_valorado">True si queres que se imprima todos los detalles con precios.</param>
    /// <param name="p_impreso_sn">Puede imprimirse albaranes ya impresos.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    /// <returns>El resultado de la impresión.</returns>
    public static T ImprimeAlbaran<T>
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggalbtip_cod,
        int? p_n_albaran,
        bool? p_imprimir_valorado,
        bool? p_impreso_sn,
        IDestinoImpresion<T> p_destino
    )
    {
        // This uses the same parameter set as the untyped overload. The only difference is that
        // the value produced for the typed destination is returned.
        var parametros = ParametrosImprimeAlbaran(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggalbtip_cod, p_n_albaran, p_imprimir_valorado, p_impreso_sn);

        try
        {
            return p_controlador.Imprime<T>
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            // Wrapping is the same as in the untyped overload. On failure nothing is returned.
            throw new Exception(string.Format("Error al imprimir albaran:\n{0}", ex.Message), ex);
        }
    }

    /// <summary>
    /// Construye los parametros para la impresion de un albaran.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggalbtip_cod">El tipo de la serie del albarán.</param>
    /// <param name="p_n_albaran">El numero del albaran que se imprimirá.</param>
    /// <param name="p_imprimir_valorado">True si queres que se imprima todos los detalles con precios.</param>
    /// <param name="p_impreso_sn">Puede imprimirse albaranes ya impresos.</param>
    /// <returns>Los parametros asignados para el albaran.</returns>
    public static IDictionary<string, object> ParametrosImprimeAlbaran
    (
        string p_opcion,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggalbtip_cod,
        int? p_n_albaran,
        bool? p_imprimir_valorado,
        bool? p_impreso_sn
    )
    {
        // Series and number each go in twice, as the _des and _has bounds of a range, so the range
        // selects a single albaran. For example, series "A" and number 15 give A..A and 15..15. A
        // null number is passed as null in both bounds. The two flags default differently when
        // null: p_impreso_sn becomes "N" and p_imprimir_valorado becomes "S". The key strings are
        // the names handed to Imprime, so renaming one changes what the template receives.
        return new Dictionary<string, object>()
        {
            {"p_empgrupo_cod", p_empgrupo_cod },
            {"p_emp_cod", p_emp_cod},
            {"p_tip_vc", p_tip_vc},
            {"p_ggalbtip_cod_des",p_ggalbtip_cod},
            {"p_ggalbtip_cod_has", p_ggalbtip_cod},
            {"p_n_albaran_des", p_n_albaran},
            {"p_n_albaran_has", p_n_albaran},
            {"p_impreso_sn", p_impreso_sn.HasValue ? (p_impreso_sn.Value ? "S" : "N") : "N"},
            {"paramform", "NO"},
            {"p_plantilla", p_opcion},
            {"p_imprimir_valorado", p_imprimir_valorado.HasValue ? (p_imprimir_valorado.Value ? "S" : "N") : "S"}
        };
    }
    #endregion

    #region Etiquetas
    
    /// <summary>
    /// Imprime las etiquetas de un albaran.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggalbtip_cod">El tipo de la serie del albarán.</param>
    /// <param name="p_n_albaran">El numero del albaran que se imprimirá.</param>
    /// <param name="p_impreso">Puede imprimirse albaranes ya impresos.</param>
    /// <param name="p_copias">El numero de copias que se imprimiran.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    public static void ImprimeEtiqueta
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggalbtip_cod,
        int? p_n_albaran,
        bool? p_impreso,
        int? p_copias,
        IDestinoImpresion p_destino
    )
    {
        // As with albaranes, the parameters are built outside the try, so only Imprime failures
        // are wrapped with the Etiquetas message.
        var parametros = ParametrosImprimeEtiqueta(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggalbtip_cod, p_n_albaran, p_impreso, p_copias);

        try
        {
            p_controlador.Imprime
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir Etiquetas:\n{0}", ex.Message), ex);
        }
    }

    /// <summary>
    /// Imprime las etiquetas de un albaran.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggalbtip_cod">El tipo de la serie del albarán.</param>
    /// <param name="p_n_albaran">El numero del albaran que se imprimirá.</param>
    /// <param name="p_impreso">Puede imprimirse albaranes ya impresos.</param>
    /// <param name="p_copias">El numero de copias que se imprimiran.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    /// <returns>El resultado de la impresión.</returns>
    public static T ImprimeEtiqueta<T>
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggalbtip_cod,
        int? p_n_albaran,
        bool? p_impreso,
        int? p_copias,
        IDestinoImpresion<T> p_destino
    )
    {
        var parametros = ParametrosImprimeEtiqueta(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggalbtip_cod, p_n_albaran, p_impreso, p_copias);

        try
        {
            // The result of Imprime is returned unchanged. A failure is wrapped exactly as in the
            // untyped overload.
            return p_controlador.Imprime<T>
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir Etiquetas:\n{0}",ex.Message), ex);
        }
    }
    
    /// <summary>
    /// Construye los parametros para imprimir una etiqueta.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggalbtip_cod">El tipo de la serie del albarán.</param>
    /// <param name="p_n_albaran">El numero del albaran que se imprimirá.</param>
    /// <param name="p_impreso">Puede imprimirse albaranes ya impresos.</param>
    /// <param name="p_copias">El numero de copias que se imprimiran.</param>
    /// <returns>Los parametros de impresión de etiquetas.</returns>
    public static IDictionary<string, object> ParametrosImprimeEtiqueta
    (
        string p_opcion,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggalbtip_cod,
        int? p_n_albaran,
        bool? p_impreso,
        int? p_copias
    )
    {
        // The range keys match the albaran set: the series and the number each fill both bounds.
        // There is no valorado flag here, and a copies entry is added instead.
        var parametros = new Dictionary<string, object>
        {
            { "p_empgrupo_cod", p_empgrupo_cod },
            { "p_emp_cod", p_emp_cod },
            { "p_tip_vc", p_tip_vc },
            { "p_ggalbtip_cod_des", p_ggalbtip_cod },
            { "p_ggalbtip_cod_has", p_ggalbtip_cod },
            { "p_n_albaran_des", p_n_albaran },
            { "p_n_albaran_has", p_n_albaran }
        };
        // These entries are added after the initializer. Add throws ArgumentException on a
        // repeated key, so no name may appear in both parts. A null p_impreso gives "N", as for
        // albaranes.
        parametros.Add("p_impreso_sn", p_impreso.HasValue ? (p_impreso.Value ? "S" : "N") : "N");
        parametros.Add("p_plantilla", p_opcion);
        // The copies entry is always present but only carries a value above 1. A count of 3 stays
        // 3, while null, 0, 1 or a negative count all become null. The key is upper case, and the
        // default Dictionary comparer is case-sensitive, so "p_n_copias" would be a different key.
        parametros.Add("P_N_COPIAS", p_copias.GetValueOrDefault() > 1 ? p_copias : null);
        parametros.Add("paramform", "NO");

        return parametros;
    }
    #endregion

    #region Facturas
    
    /// <summary>
    /// Imprime una factura.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_factutipo_cod">Serie de la factura.</param>
    /// <param name="p_n_factura">El numero de la factura.</param>
    /// <param name="p_impreso">Permite repetir la factura ya impresa.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    public static void ImprimeFactura
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_factutipo_cod,
        int? p_n_factura,
        bool? p_impreso,
        IDestinoImpresion p_destino
    )
    {
        // The parameters are built before the try, so only Imprime failures receive the factura
        // message.
        var parametros = ParametrosImprimeFactura(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_factutipo_cod, p_n_factura, p_impreso);

        try
        {
            p_controlador.Imprime
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            // The original exception is kept only as InnerException, so its type is not visible to
            // a catch on the caller's side.
            throw new Exception(string.Format("Error al imprimir la factura:\n{0}", ex.Message), ex);
        }
    }


    /// <summary>
    /// Imprime una factura.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_factutipo_cod">Serie de la factura.</param>
    /// <param name="p_n_factura">El numero de la factura.</param>
    /// <param name="p_impreso">Permite repetir la factura ya impresa.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    /// <returns>El resultado de la impresión.</returns>
    public static T ImprimeFactura<T>
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_factutipo_cod,
        int? p_n_factura,
        bool? p_impreso,
        IDestinoImpresion<T> p_destino
    )
    {
        // This overload differs from the untyped one only in returning the value produced for the
        // typed destination.
        var parametros = ParametrosImprimeFactura(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_factutipo_cod, p_n_factura, p_impreso);

        try
        {
            return p_controlador.Imprime<T>
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir la factura:\n{0}", ex.Message), ex);
        }
    }

    /// <summary>
    /// Construye los parametros para imprimir una factura.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_factutipo_cod">Serie de la factura.</param>
    /// <param name="p_n_factura">El numero de la factura.</param>
    /// <param name="p_impreso">Permite repetir la factura ya impresa.</param>
    /// <returns>Los parámetros de impresión para la factura.</returns>
    public static IDictionary<string, object> ParametrosImprimeFactura
    (
        string p_opcion,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_factutipo_cod,
        int? p_n_factura,
        bool? p_impreso
    )
    {
        // Unlike albaranes and etiquetas, a null p_impreso becomes "S" here, not "N". Series and
        // number again fill both range bounds, so one factura is selected.
        return new Dictionary<string, object>
        {
            { "p_empgrupo_cod", p_empgrupo_cod },
            { "p_emp_cod", p_emp_cod },
            { "p_tip_vc", p_tip_vc },
            { "p_factutipo_cod_des", p_factutipo_cod },
            { "p_factutipo_cod_has",p_factutipo_cod },
            { "p_n_factura_des",p_n_factura },
            { "p_n_factura_has", p_n_factura },
            { "p_plantilla", p_opcion },
            { "p_impreso_sn", p_impreso.HasValue ? (p_impreso.Value ? "S" : "N") : "S" },
            { "paramform", "NO" }
        };

    }
    #endregion

    #region Ofertas
    
    /// <summary>
    /// Imprime una Oferta.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggofetip_cod">Serie de la Oferta.</param>
    /// <param name="p_n_ofe">El numero de la Oferta.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    public static void ImprimeOferta
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggofetip_cod,
        int? p_n_ofe,
        IDestinoImpresion p_destino
    )
    {
        // The parameters are built before the try, so only Imprime failures receive the oferta
        // message.
        var parametros = ParametrosImprimeOferta(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggofetip_cod, p_n_ofe);

        try
        {
            p_controlador.Imprime
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir oferta:\n{0}", ex.Message), ex);
        }
    }


    /// <summary>
    /// Imprime una Oferta.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggofetip_cod">Serie de la Oferta.</param>
    /// <param name="p_n_ofe">El numero de la Oferta.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    /// <returns>El resultado de la impresión.</returns>
    public static T ImprimeOferta<T>
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggofetip_cod,
        int? p_n_ofe,
        IDestinoImpresion<T> p_destino
    )
    {
        // This overload has the same parameters as the untyped one, and the value from Imprime is
        // returned.
        var parametros = ParametrosImprimeOferta(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggofetip_cod, p_n_ofe);

        try
        {
            return p_controlador.Imprime<T>
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir oferta:\n{0}", ex.Message), ex);
        }
    }

    /// <summary>
    /// Construye los parametros para imprimir una Oferta.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggofetip_cod">Serie de la Oferta.</param>
    /// <param name="p_n_ofe">El numero de la Oferta.</param>
    /// <returns>Los parámetros de impresión para la Oferta.</returns>
    public static IDictionary<string, object> ParametrosImprimeOferta
    (
        string p_opcion,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggofetip_cod,
        int? p_n_ofe
    )
    {
        // Ofertas use their own key names (p_grupo, p_emp, p_oferta_*, p_ofe_*) instead of the
        // *_cod names used elsewhere, so one builder's dictionary cannot stand in for another's.
        // p_tipo, p_HISTORICO, p_idioma and p_impreso_sn are fixed values. p_tipo is always "V"
        // whatever p_tip_vc holds, and no argument can change the other three. The series and
        // number still fill both bounds of their ranges.
        return new Dictionary<string, object>
        {
            { "p_grupo", p_empgrupo_cod },
            { "p_emp", p_emp_cod },
            { "p_tip_vc", p_tip_vc },
            { "p_oferta_des", p_ggofetip_cod },
            { "p_oferta_has",p_ggofetip_cod },
            { "p_ofe_des",p_n_ofe },
            { "p_ofe_has", p_n_ofe },
            { "p_tipo", "V" },
            { "p_HISTORICO", "S" },
            { "p_idioma", "CAS" },
            { "p_impreso_sn", "N" },
            { "paramform", "NO" },
            { "p_plantilla", p_opcion }
        };
    }
    #endregion

    #region Pedidos

    /// <summary>
    /// Imprime un pedido.
    /// </summary>
    /// <param name="p_controlador">El controlador de impresion.</param>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggpedtip_cod">Serie del pedido.</param>
    /// <param name="p_n_pedido">El numero del pedido.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    /// <returns>El resultado de la impresión.</returns>
    public static T ImprimePedido<T>
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggpedtip_cod,
        int? p_n_pedido,
        IDestinoImpresion<T> p_destino
    )
    {
        // The parameters are built before the try, so only Imprime failures receive the pedido
        // message.
        var parametros = ParametrosImprimePedido(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggpedtip_cod, p_n_pedido);

        try
        {
            // The value produced for the typed destination is returned as is. A failure is
            // rethrown wrapped, with the original kept as InnerException.
            return p_controlador.Imprime<T>
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir pedido:\n{0}", ex.Message), ex);
        }
    }


    /// <summary>
    /// Imprime un pedido.
    /// </summary>
    /// <param name="p_controlador">El controlador de impresion.</param>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_plantilla">La plantilla que se debe utilizar.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggpedtip_cod">Serie del pedido.</param>
    /// <param name="p_n_pedido">El numero del pedido.</param>
    /// <param name="p_destino">El destino donde se imprimirá.</param>
    public static void ImprimePedido
    (
        this IControladorImpresion p_controlador,
        string p_opcion,
        string p_plantilla,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggpedtip_cod,
        int? p_n_pedido,
        IDestinoImpresion p_destino
    )
    {
        // This overload builds the same parameters as the typed one and differs only in returning
        // nothing.
        var parametros = ParametrosImprimePedido(p_opcion, p_empgrupo_cod, p_emp_cod, p_tip_vc, p_ggpedtip_cod, p_n_pedido);

        try
        {
            p_controlador.Imprime
            (
                p_plantilla,
                parametros,
                p_destino
            );
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("Error al imprimir pedido:\n{0}", ex.Message), ex);
        }
    }

    /// <summary>
    /// Construye los parametros para imprimir un pedido.
    /// </summary>
    /// <param name="p_opcion">La opcion (plantilla) que se debe imprimir.</param>
    /// <param name="p_empgrupo_cod">El codigo del grupo empresa.</param>
    /// <param name="p_emp_cod">El codigo de la empresa.</param>
    /// <param name="p_tip_vc">El tipo de venta o compra.</param>
    /// <param name="p_ggpedtip_cod">Serie del pedido.</param>
    /// <param name="p_n_pedido">El numero del pedido.</param>
    /// <returns>Los parámetros de impresión para el pedido.</returns>
    public static IDictionary<string, object> ParametrosImprimePedido
    (
        string p_opcion,
        string p_empgrupo_cod,
        string p_emp_cod,
        string p_tip_vc,
        string p_ggpedtip_cod,
        int? p_n_pedido
    )
    {
        // Pedidos take no printed flag, so p_impreso_sn is always "N". Series and number fill both
        // the _des and _has bounds, which limits the range to one pedido. A null number is passed
        // as null in both bounds.
        return new Dictionary<string, object>
        {
            { "p_empgrupo_cod", p_empgrupo_cod },
            { "p_emp_cod", p_emp_cod },
            { "p_tip_vc", p_tip_vc },
            { "p_ggpedtip_cod_des", p_ggpedtip_cod },
            { "p_ggpedtip_cod_has", p_ggpedtip_cod },
            { "p_n_pedido_des",p_n_pedido },
            { "p_n_pedido_has", p_n_pedido },
            { "p_impreso_sn", "N" },
            { "paramform","NO" },
            {"p_plantilla" , p_opcion},
        };
    }
    #endregion

}
