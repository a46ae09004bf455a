/*
 * Turns enum codes used with the Hasar fiscal printer into Spanish display texts: tax types,
 * voucher types, fiscal states and the issuer's VAT category. Each of the four static methods
 * works alone and follows the same pattern: it stores a fallback "unknown" text, switches over the
 * code to replace it, and returns the result. No state is shared between the methods, so they can
 * be called in any order and from any thread. None of them throws for an unlisted code; such a
 * code simply gets the fallback text.
 */
using System.Security.Principal;

using DHAGeneral.Archivos;
using static hfl.argentina.HasarImpresoraFiscalRG3561;

namespace ImpresoraFiscal.Hasar._2G
{
    /// <summary>
    /// Static, stateless lookup helpers. With no access modifier the class is internal, so it is
    /// visible only inside this assembly.
    /// </summary>
    static class Module1
    {

        /// <summary>
        /// Returns the display name of a tax type. The text is a fixed literal chosen by the switch
        /// below, and most of these literals end in " ..." so they can be followed by more detail
        /// on the same line.
        /// </summary>
        public static string ToStrCodTributo(TiposTributos codigo)
            {
            // The fallback is assigned before the switch so that it survives any code that matches
            // no case, for example an integer cast to TiposTributos that is not one of the twelve
            // listed members.
            string sCodNom = "Tipo de tributo desconocido ! ...";
            // Each case only overwrites sCodNom and breaks. The return sits after the switch, so
            // adding a member means adding one case here, with no other change.
            switch (codigo)
                {
                case TiposTributos.IngBrutos:
                    sCodNom = "Ingresos Brutos ...";
                    break;
                case TiposTributos.ImpItems:
                    sCodNom = "Impuesto Interno Ítem ...";
                    break;
                case TiposTributos.ImpInterno:
                    sCodNom = "Impuesto Interno ...";
                    break;
                case TiposTributos.ImpMpal:
                    sCodNom = "Impuesto Municipal ...";
                    break;
                case TiposTributos.ImpNac:
                    sCodNom = "Impuesto Nacional ...";
                    break;
                case TiposTributos.ImpProv:
                    sCodNom = "Impuesto Provincial ...";
                    break;
                case TiposTributos.OtraPercepcion:
                    sCodNom = "Otras Percepciones ...";
                    break;
                case TiposTributos.Otros:
                    sCodNom = "Otros Tributos ...";
                    break;
                case TiposTributos.PercepcionIngBrutos:
                    sCodNom = "Precepción Ingresos Brutos ...";
                    break;
                case TiposTributos.PercepcionImpMpal:
                    sCodNom = "Percepción Impuesto Municipal ...";
                    break;
                case TiposTributos.PercepcionIVA:
                    sCodNom = "Percepción IVA ...";
                    break;
                case TiposTributos.SinImpuestos:
                    sCodNom = "Sin Impuesto ...";
                    break;
                // An empty default keeps the fallback text rather than throwing, so callers always
                // get a non-null string.
                default:
                    break;
                }
            
            // The string always comes from one of the literals in this method, so it is never null
            // and never empty.
            return (sCodNom);
            
            }



        /// <summary>
        /// Returns a readable name for a voucher type. Letters such as 'A', 'B', 'C', 'M', 'X' and
        /// 'R' appear in quotes inside the text, so FacturaB yields "Factura 'B'".
        /// </summary>
        public static string ToStrCodComprob(TiposComprobante codigo)
            {
            // This fallback is the only text here that contains " ! ...". A caller can tell an
            // unmatched voucher type from every listed one by comparing against it.
            string sCodNom = "Tipo de comprobante desconocido ! ...";
            switch( codigo )
                {
                case TiposComprobante.CambioCategIVA:
                    sCodNom = "Cambio categorización IVA";
                    break;
                case TiposComprobante.CambioFechaHora:
                    sCodNom = "Cambio fecha y hora";
                    break;
                case TiposComprobante.CambioInscrIngBrutos:
                    sCodNom = "Cambio inscripción Ingresos Brutos";
                    break;
                case TiposComprobante.ComprobanteDonacion:
                    sCodNom = "Comprobante Donación";
                    break;
                case TiposComprobante.DetalleVentas:
                    sCodNom = "Detalle de ventas";
                    break;
                case TiposComprobante.FacturaA:
                    sCodNom = "Factura 'A'";
                    break;
                case TiposComprobante.FacturaB:
                    sCodNom = "Factura 'B'";
                    break;
                case TiposComprobante.FacturaC:
                    sCodNom = "Factura 'C'";
                    break;
                case TiposComprobante.FacturaM:
                    sCodNom = "Factura 'M'";
                    break;
                // GenericoM maps to a text without a letter, unlike the other 'M' members, so the
                // letter cannot be recovered from this text.
                case TiposComprobante.GenericoM:
                    sCodNom = "Documento Genérico";
                    break;
                case TiposComprobante.InformeAuditoria:
                    sCodNom = "Informe de Auditoría";
                    break;
                case TiposComprobante.InformeDiario:
                    sCodNom = "Informe Diario de Cierre";
                    break;
                case TiposComprobante.MensajeControlador:
                    sCodNom = "Mensaje Controlador Fiscal";
                    break;
                case TiposComprobante.NoDocumento:
                    sCodNom = "No Documento";
                    break;
                case TiposComprobante.NcreditoA:
                    sCodNom = "Nota de Crédito 'A'";
                    break;
                case TiposComprobante.NcreditoB:
                    sCodNom = "Nota de Crédito 'B'";
                    break;
                case TiposComprobante.NcreditoC:
                    sCodNom = "Nota de Crédito 'C'";
                    break;
                case TiposComprobante.NcreditoM:
                    sCodNom = "Nota de Crédito 'M'";
                    break;
                case TiposComprobante.NdebitoA:
                    sCodNom = "Nota de Débito 'A'";
                    break;
                case TiposComprobante.NdebitoB:
                    sCodNom = "Nota de Débito 'B'";
                    break;
                case TiposComprobante.NdebitoC:
                    sCodNom = "Nota de Débito 'C'";
                    break;
                case TiposComprobante.NdebitoM:
                    sCodNom = "Nota de Débito 'M'";
                    break;
                case TiposComprobante.PresupuestoX:
                    sCodNom = "Presupuesto 'X'";
                    break;
                case TiposComprobante.ReciboA:
                    sCodNom = "Recibo 'A'";
                    break;
                case TiposComprobante.ReciboB:
                    sCodNom = "Recibo 'B'";
                    break;
                case TiposComprobante.ReciboM:
                    sCodNom = "Recibo 'M'";
                    break;
                case TiposComprobante.ReciboX:
                    sCodNom = "Recibo 'X'";
                    break;
                case TiposComprobante.RemitoR:
                    sCodNom = "Remito 'R'";
                    break;
                case TiposComprobante.RemitoX:
                    sCodNom = "Remito 'X'";
                    break;
                case TiposComprobante.ReporteCTD:
                    sCodNom = "Reporte CTD";
                    break;
                case TiposComprobante.ReporteResTot:
                    sCodNom = "Reporte resumen de totales";
                    break;
                case TiposComprobante.ReporteDuplicados:
                    sCodNom = "Reporte duplicados 'A'";
                    break;
                // Every Ticket member is shown with the word "Tique". Ticket alone gives "Tique",
                // and TicketFacturaA gives "Tique Factura 'A'".
                case TiposComprobante.Ticket:
                    sCodNom = "Tique";
                    break;
                case TiposComprobante.TicketFacturaA:
                    sCodNom = "Tique Factura 'A'";
                    break;
                case TiposComprobante.TicketFacturaB:
                    sCodNom = "Tique Factura 'B'";
                    break;
                case TiposComprobante.TicketFacturaC:
                    sCodNom = "Tique factura 'C'";
                    break;
                case TiposComprobante.TicketFacturaM:
                    sCodNom = "Tique Factura 'M'";
                    break;
                // TicketNcredito has no letter and maps to a plain "Tique Nota de Crédito",
                // separate from the lettered A, B, C and M cases below.
                case TiposComprobante.TicketNcredito:
                    sCodNom = "Tique Nota de Crédito";
                    break;
                case TiposComprobante.TicketNcreditoA:
                    sCodNom = "Tique Nota de Crédito 'A'";
                    break;
                case TiposComprobante.TicketNcreditoB:
                    sCodNom = "Tique Nota de Crédito 'B'";
                    break;
                case TiposComprobante.TicketNcreditoC:
                    sCodNom = "Tique Nota de Crédito 'C'";
                    break;
                case TiposComprobante.TicketNcreditoM:
                    sCodNom = "Tique Nota de Crédito 'M'";
                    break;
                case TiposComprobante.TicketNdebitoA:
                    sCodNom = "Tique Nota de Débito 'A'";
                    break;
                case TiposComprobante.TicketNdebitoB:
                    sCodNom = "Tique Nota de Débito 'B'";
                    break;
                case TiposComprobante.TicketNdebitoC:
                    sCodNom = "Tique Nota de Débito 'C'";
                    break;
                case TiposComprobante.TicketNdebitoM:
                    sCodNom = "Tique Nota de Débito 'M'";
                    break;
                // Unlisted voucher codes fall through to the fallback set before the switch.
                default:
                    break;
                }
            // The result is a fixed literal chosen by the switch, so it is never null.
            return ( sCodNom );
            }


        /// <summary>
        /// Returns a text for a fiscal state. It is built the same way as the other methods:
        /// fallback first, then a switch over the listed states.
        /// </summary>
        public static string ToStrEstadosFiscales(EstadosFiscales codigo)
            {
            // Kept for any state not listed below. It differs from the text that DocFiscalIdle
            // produces, so the two cases stay distinguishable in output.
            string sCodNom = "Estado Fiscal no identificable ! ...";
            switch (codigo)
                {
                case EstadosFiscales.CTDCasiLlena:
                    sCodNom = "CTD casi llena";
                    break;
                case EstadosFiscales.CTDLlena:
                    sCodNom = "CTD llena";
                    break;
                case EstadosFiscales.DocFiscalBloqueada:
                    sCodNom = "Controlador Fiscal Bloqueado";
                    break;
                case EstadosFiscales.DocFiscalFueraServicio:
                    sCodNom = "Controlador Fiscal dado de baja";
                    break;
                case EstadosFiscales.DocFiscalFueraServicioPendiente:
                    sCodNom = "Controlador Fiscal esperando baja";
                    break;
                // DocFiscalIdle gets its own explicit text, "Estado fiscal Desconocido", rather
                // than the fallback "Estado Fiscal no identificable ! ...".
                case EstadosFiscales.DocFiscalIdle:
                    sCodNom = "Estado fiscal Desconocido";
                    break;
                case EstadosFiscales.JornadaFiscalEvolucion:
                    sCodNom = "Jornada fiscal en evolución";
                    break;
                case EstadosFiscales.ImprimiendoLineasConcepto:
                    sCodNom = "Imprimirndo líneas de concepto en recibo";
                    break;
                case EstadosFiscales.ImprimiendoTextoFiscal:
                    sCodNom = "Imprimiendo texto fiscal";
                    break;
                case EstadosFiscales.ImprimiendoTextoNoFiscal:
                    sCodNom = "Imprimiendo texto no fiscal";
                    break;
                case EstadosFiscales.IngresandoOtrosTributos:
                    sCodNom = "Ingresando otros tributos";
                    break;
                case EstadosFiscales.InicioJornadaFiscal:
                    sCodNom = "Comenzando jornada fiscal";
                    break;
                // NoInicializado is reported as a controller that has not been initialized. It is
                // a listed member, so it never reaches the fallback.
                case EstadosFiscales.NoInicializado:
                    sCodNom = "Controlador Fiscal no inicializado";
                    break;
                case EstadosFiscales.IngresandoMediosPago:
                    sCodNom = "Ingresando medios de pago";
                    break;
                case EstadosFiscales.RealizandoAjuste:
                    sCodNom = "Realizando un ajuste";
                    break;
                case EstadosFiscales.RealizandoAnticipo:
                    sCodNom = "Realizando un anticipo";
                    break;
                case EstadosFiscales.RealizandoOperacionGlobalIVA:
                    sCodNom = "Operación global IVA";
                    break;
                case EstadosFiscales.VendiendoItems:
                    sCodNom = "Vendiendo ítems";
                    break;
                // An unmatched state leaves sCodNom as the fallback assigned before the switch.
                default:
                    break;
                }
            // The returned text is one of the literals in this method, so it is never null.
            return (sCodNom);
            }



        /// <summary>
        /// Returns the issuer's VAT category. Only five categories are listed; any other
        /// TiposDeResponsabilidadesImpresor value gets the fallback.
        /// </summary>
        public static string ToStrCategIVA(TiposDeResponsabilidadesImpresor codigo)
            {
            // Unlike the fallbacks of the other three methods, this one ends in "!" without the
            // trailing " ...". A caller that tests for that suffix will not match it here.
            string sCodNom = "Categoría IVA del emisor desconocida !";
            // The switch only replaces the fallback when the code equals one of the five cases,
            // for example Monotributo becomes "Monotributo".
            switch (codigo)
                {
                case TiposDeResponsabilidadesImpresor.Monotributo:
                    sCodNom = "Monotributo";
                    break;
                case TiposDeResponsabilidadesImpresor.MonotributoSocial:
                    sCodNom = "Monotributo Social";
                    break;
                case TiposDeResponsabilidadesImpresor.NoResponsable:
                    sCodNom = "No Responsable";
                    break;
                case TiposDeResponsabilidadesImpresor.ResponsableExento:
                    sCodNom = "Responsable Exento";
                    break;
                case TiposDeResponsabilidadesImpresor.ResponsableInscripto:
                    sCodNom = "Responsable Inscripto";
                    break;
                // An empty default leaves the fallback in place instead of raising an error.
                default:
                    break;
                }            
            // The string always comes from this method's literals, so it is never null and can be
            // shown directly.
            return (sCodNom);
            }




        }
    }
