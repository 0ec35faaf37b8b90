/*
 * Optionally registers a singleton IControladorImpresion in a service collection. Usa sets the
 * default configuration and Quita clears it, while the explicit interface property lets another
 * one be supplied. Configura then applies whichever is set, and does nothing when none is.
 */
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Impresion;
using Dalrazo.Impresion.Configuraciones;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Dalrazo.Impresiones.Configuraciones;

public class OpcionesDeInyeccionDeImpresiones : IOpcionesDeInyeccion, IOpcionesConfigurablesUnicas<OpcionesDeInyeccionDeImpresiones.IConfiguracion>
{
	private IConfiguracion configuracion;

	IConfiguracion IOpcionesConfigurablesUnicas<IConfiguracion>.Configuracion
	{
		get => configuracion;
		set => configuracion = value;
	}

	public void Quita()
	{
		configuracion = null;
	}

	public void Usa()
	{
		configuracion = new Configuracion();
	}

	internal void Configura(IServiceCollection p_servicios)
	{
		configuracion?.Configura(p_servicios);
	}

	private class Configuracion : IConfiguracion
	{
		public void Configura(IServiceCollection p_servicios)
		{
			// The factory runs on first resolution, so OpcionesDeImpresion must be resolvable by
			// then; an empty Url or ServidorReports yields a controller that only traces.
			p_servicios.AddSingleton<IControladorImpresion>(p_proveedor =>
			{
				var v_opciones = p_proveedor.GetRequiredService<IOptions<OpcionesDeImpresion>>();
				return ControladorImpresion.Obtener(v_opciones.Value.Uid, v_opciones.Value.Url, v_opciones.Value.ServidorReports);
			});
		}
	}

	public interface IConfiguracion
	{
		void Configura(IServiceCollection p_servicios);
	}
}
