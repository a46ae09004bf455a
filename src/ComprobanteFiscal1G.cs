/*
 * Turns a first-generation fiscal printer spool into a list of ComprobanteFiscal2G documents for
 * the second-generation printer. The constructor reads every line, wraps it in LineaFiscal1G, and
 * passes it through one ordered chain of tests. Each line fills the current document, appends it
 * to _comprobantesFiscal2G and starts a fresh one, or throws on an unknown code. A reprint line
 * can replace the lines with those of another spool file and restart the loop. All work happens in
 * the constructor, so ObtenerComprobantesFiscal2G only returns the finished list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Text;
using hfl.argentina;
using static hfl.argentina.HasarImpresoraFiscalRG3561;
using ImpresoraFiscal.Hasar._2G.ArchivosVelralix;
using ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._1G;
using DHAGeneral;

namespace ImpresoraFiscal.Hasar._2G
{
    public class ComprobanteFiscal1G
   
    {
        private FileInfo _archivo = null;
        private IList<LineaFiscal1G> _lineasFiscal1G;
        private IList<ComprobanteFiscal2G> _comprobantesFiscal2G = new List<ComprobanteFiscal2G>();
        private TiposComprobante _tipoComprobante2G = TiposComprobante.Ninguno;

        /// <summary>
        /// Spool file, read as code page 437.
        /// </summary>
        public ComprobanteFiscal1G(FileInfo Archivo) : this(Archivo, () => File.ReadAllLines(Archivo.FullName, Encoding.GetEncoding(437)))
        {
        }

        /// <summary>
        /// Spool held in memory (an embedded resource), code page 437; with no file, a reprint
        /// line has no record to look up.
        /// </summary>
        public ComprobanteFiscal1G(byte[] Contenido) : this(null, () => Encoding.GetEncoding(437).GetString(Contenido).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
        {
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="Archivo">Archivo fiscal del que se leeran las lineas de comprobantes fiscales.</param>
        public ComprobanteFiscal1G(FileInfo Archivo, Func<String[]> GetLineas)
        {
            // The file is kept for the reprint branch, which takes the terminal and ticket numbers
            // from its name. With a null file, an R line skips that branch, matches no later code
            // and ends in the invalid-line exception.
            _archivo = Archivo;

            // Lines are fetched only here. The file constructor keeps empty lines, which match no
            // code and end in the invalid-line exception; the byte constructor drops them.
            String[] lineas = GetLineas();

            // Holds the document being built. Branches that finish it add it to the list and
            // replace it with a new one.
            ComprobanteFiscal2G comprobanteFiscal2G = new ComprobanteFiscal2G();
            int numFormaPago = 0;

            // Holds the previous raw line for the duplicate-item check. Lines that end in continue
            // do not update it.
            string ultimaLinea = "";
            for (int i = 0; i < lineas.Length; i++)
            {

                String lineaFiscal1G = lineas[i];
                LineaFiscal1G lineaFiscal = new LineaFiscal1G(lineaFiscal1G); 

                // Z and X closes and both audits are tested first. These branches add the current
                // document without starting a new one, so later lines keep filling the object
                // already in the list.
                if (lineaFiscal.Campos[0] == "9" && lineaFiscal.Campos[1] == "Z")
                {
                    // CIERRE Z
                    comprobanteFiscal2G.EsCierreZ = true;
                    _comprobantesFiscal2G.Add(comprobanteFiscal2G);

                }
                else if (lineaFiscal.Campos[0] == "9" && lineaFiscal.Campos[1] == "X")
                {
                    // CIERRE X
                    comprobanteFiscal2G.EsCierreX = true;
                    _comprobantesFiscal2G.Add(comprobanteFiscal2G);
                    
                }
                else if (lineaFiscal.Campos[0] == ":")
                {
                    // AUDITORIA POR FECHA
                    comprobanteFiscal2G.EsAuditoriaEntreFechas = true;
                    // Fields 1 and 2 carry the range and field 3 the report kind. A line with
                    // fewer than four fields throws.
                    comprobanteFiscal2G.AuditoriaEntreFechas = new AuditoriaEntreFechas2G(lineaFiscal.Campos[1], lineaFiscal.Campos[2], lineaFiscal.Campos[3]);
                    _comprobantesFiscal2G.Add(comprobanteFiscal2G);

                }
                else if (lineaFiscal.Campos[0] == ";")
                {
                    // AUDITORIA POR NUMERO
                    comprobanteFiscal2G.EsAuditoriaEntreCierres = true;
                    comprobanteFiscal2G.AuditoriaEntreCierres = new AuditoriaEntreCierres2G(lineaFiscal.Campos[1], lineaFiscal.Campos[2], lineaFiscal.Campos[3]);
                    _comprobantesFiscal2G.Add(comprobanteFiscal2G);

                }
                else if (lineaFiscal.EsReimpresion && _archivo != null)
                {
                    // Esta es una reimpresion de un comprobante anterior, buscar el comprobante original.
                    String nombreArchivo = _archivo.Name;
                    // The first character of the file name is the terminal and characters 2 to 7
                    // are the ticket, so a name starting 2x001234 gives terminal 2 and ticket
                    // 1234. These parses run before the try, so a malformed name throws without
                    // the wrapped message.
                    Int32 numeroMaquina = Int32.Parse(nombreArchivo.Substring(0, 1));
                    String strNumeroTicket = nombreArchivo.Substring(2, 6);
                    var numeroTicket = Int32.Parse(strNumeroTicket);
                    TipoComprobanteCopia ticketOriginal = null;
                    // Comparing this count after the lookup shows whether any copy slot produced a
                    // document.
                    int comprobantesAntes = _comprobantesFiscal2G.Count;

                    try
                    {
                        using (ArchivoFISCALCopias MAESTROFISCAL = new ArchivoFISCALCopias(numeroMaquina))
                        {
                            MAESTROFISCAL.AbrirArchivo();
                            // The ticket number also serves as the record number in the copy file.
                            MAESTROFISCAL.setRegistroNumero(numeroTicket);
                            MAESTROFISCAL.LeerRegistro();
                            // Each of the five slots with a parseable type becomes its own reprint
                            // document, with the original's type and number. A fresh document is
                            // started after each one.
                            for (int iElemento = 0; iElemento < 5; iElemento++)
                            {
                                ticketOriginal = MAESTROFISCAL.getNumeroComprobante(iElemento);
                                if (ticketOriginal != null)
                                {
                                    comprobanteFiscal2G.EsReimpresion = true;
                                    comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = ticketOriginal.TipoComprobante;
                                    comprobanteFiscal2G.NumeroComprobante = ticketOriginal.NumeroComprobante;
                                    _comprobantesFiscal2G.Add(comprobanteFiscal2G);
                                    comprobanteFiscal2G = new ComprobanteFiscal2G();
                                }
                            }
                            MAESTROFISCAL.CerrarArchivo();

                            // With no filled slot in the copy record, the original spooled file
                            // is parsed instead, whatever documents the file held before.
                            if (_comprobantesFiscal2G.Count == comprobantesAntes)
                            {
                                // Searches H:\CFISCAL\ for any two-character prefix followed by
                                // the six-digit ticket, so ticket 1234 matches ??001234.*. Only
                                // the first match is used.
                                String[] archivos = Directory.GetFiles(@"H:\CFISCAL\", "??" + numeroTicket.ToString("000000") + ".*");
                                if (archivos.Length > 0)
                                {
                                    lineas = File.ReadAllLines(archivos[0], Encoding.GetEncoding(437));
                                    i = -1;
                                }
                                else
                                {
                                    // With no slot and no spool file, this empty exception is
                                    // caught below so the caller gets the wrapped message.
                                    throw new Exception();
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Every failure inside the try, including file access and the search,
                        // reaches the caller as an ArgumentException naming the ticket and
                        // terminal, with the inner message appended.
                        throw new ArgumentException("El comprobante numero: " + numeroTicket + " no fue impreso por la impresora fiscal numero: " + numeroMaquina + " !\r\n" + ex.Message);
                    }
                    
                    

                }
                else if(lineaFiscal.EsConsultaEstado)
                {
                    // Es el resultado de consultar estado de impresora fiscal
                    continue;
                }
                else if ((lineaFiscal.EsFinComprobante || lineaFiscal.EsFinComprobanteNoFiscal) && comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante != TiposComprobante.Ninguno)
                {
                    // Es el pie del comprobante o comprobante NO FISCAL o RECIBO X

                    // Si es de caja no hay, en la siguiente linea habra pie
                    if (lineaFiscal.EsPieVacio)
                    {
                        // This branch only runs once a document type is set. An empty footer 20
                        // passes its number to AddVacios before the document is finished.
                        comprobanteFiscal2G.Pies.AddVacios(lineaFiscal.Campos[1]);
                    }
                    // A J line followed by an empty header marks the document closed but keeps it
                    // open, so the empty headers after it go through AddVacios. The i + 1 <
                    // lineas.Length check keeps the look-ahead inside the array.
                    if (lineaFiscal.EsFinComprobanteNoFiscal && i + 1 < lineas.Length)
                    {
                        LineaFiscal1G lineaNoFiscalSig = new LineaFiscal1G(lineas[i + 1]);
                        if (lineaNoFiscalSig.EsEncabezadoVacio)
                        {
                            comprobanteFiscal2G.LlegoAlCierreDelComprobante = true;
                            continue;
                        }

                    }

                    // Any other end line finishes the document. A J or footer 20 line seen while
                    // the type is still Ninguno skips this branch and is handled further down.
                    _comprobantesFiscal2G.Add(comprobanteFiscal2G);
                    comprobanteFiscal2G = new ComprobanteFiscal2G();
                }
                else if (lineaFiscal.EsEncabezadoVacio)
                {
                    // Encabezado vacio
                    if (comprobanteFiscal2G.LlegoAlCierreDelComprobante)
                    {
                        // After the close, empty headers go through AddVacios; before it, they are
                        // added as empty text at their line number.
                        comprobanteFiscal2G.Encabezados.AddVacios(lineaFiscal.Campos[1]);
                    }
                    else
                    {
                        comprobanteFiscal2G.Encabezados.Add(String.Empty, lineaFiscal.Campos[1]);
                    }
                }
                else if (lineaFiscal.EsDatosCliente)
                {
                    // Datos del cliente
                    comprobanteFiscal2G.TipoDocumentoFiscal.NombreCliente = lineaFiscal.Campos[1].Trim();
                    // A client line must carry six fields, since the address is read from field 5
                    // below.
                    comprobanteFiscal2G.TipoDocumentoFiscal.NumeroCUIT = lineaFiscal.Campos[2];
                    // Unknown responsibility codes keep this ConsumidorFinal default. N and E both
                    // map to ExentoResponsable.
                    TiposDeResponsabilidadesCliente tiposDeResponsabilidadesCliente = TiposDeResponsabilidadesCliente.ConsumidorFinal;
                    String sResponsabilidadesCliente = lineaFiscal.Campos[3];
                    if (sResponsabilidadesCliente == "I")
                    {
                        tiposDeResponsabilidadesCliente = TiposDeResponsabilidadesCliente.Inscripto;
                    }
                    else if (sResponsabilidadesCliente == "N" || sResponsabilidadesCliente == "E")
                    {
                        tiposDeResponsabilidadesCliente = TiposDeResponsabilidadesCliente.ExentoResponsable;
                    }
                    else if (sResponsabilidadesCliente == "A")
                    {
                        tiposDeResponsabilidadesCliente = TiposDeResponsabilidadesCliente.AutonomoResponsable;
                    }
                    else if (sResponsabilidadesCliente == "C")
                    {
                        tiposDeResponsabilidadesCliente = TiposDeResponsabilidadesCliente.ConsumidorFinal;
                    }
                    else if (sResponsabilidadesCliente == "M")
                    {
                        tiposDeResponsabilidadesCliente = TiposDeResponsabilidadesCliente.MonotributoResponsable;
                    }

                    comprobanteFiscal2G.TipoDocumentoFiscal.TipoDeResponsabilidad = tiposDeResponsabilidadesCliente;

                    // Field 4 reuses the same variable for the document-type code. An unrecognised
                    // non-blank code stays Ninguno, just like a blank one.
                    TiposDeDocumentoCliente tipoDeDocumentoCliente = TiposDeDocumentoCliente.Ninguno;
                    sResponsabilidadesCliente = lineaFiscal.Campos[4];

                    if (sResponsabilidadesCliente == "C")
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.Cuit;
                    }
                    else if (sResponsabilidadesCliente == "0")
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.DNI;
                    }
                    else if (sResponsabilidadesCliente == "1")
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.Libreta_Civica;
                    }
                    else if (sResponsabilidadesCliente == "2")
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.Libreta_Enrolamiento;
                    }
                    else if (sResponsabilidadesCliente == "3")
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.Pasaporte;
                    }
                    else if (sResponsabilidadesCliente == "4")
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.Cedula;
                    }
                    else if (String.IsNullOrWhiteSpace(sResponsabilidadesCliente))
                    {
                        tipoDeDocumentoCliente = TiposDeDocumentoCliente.Ninguno;
                    }

                    comprobanteFiscal2G.TipoDocumentoFiscal.TipoDeDocumento = tipoDeDocumentoCliente;
                    
                    
                    comprobanteFiscal2G.TipoDocumentoFiscal.DireccionCliente = lineaFiscal.Campos[5].Trim();
                }
                else if (lineaFiscal.EsEncabezado)
                {
                    // El comprobante es del tipo 2: ]2|<texto>|<PuntoVenta>
                    comprobanteFiscal2G.Encabezados.Add(lineaFiscal.Campos[2], lineaFiscal.Campos[1]);
                    // A header whose text contains |Im sets EsMetodoRioNegro, which changes how
                    // negative discounts are handled below.
                    if (lineaFiscal.Campos[2].Contains("|Im"))
                    {
                        comprobanteFiscal2G.EsMetodoRioNegro = true;
                    }
                }
                else if (!lineaFiscal.EsInfoComprobanteOriginal)
                {
                    // Tipo de comprobante
                    if (lineaFiscal.EsTique)
                    {
                        // Lines with the ô code skip this whole chain and add nothing, but they
                        // still become ultimaLinea.
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.TiqueFacturaC;
                    }
                    else if (lineaFiscal.EsFacturaA)
                    {
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.FacturaA;
                    }
                    else if (lineaFiscal.EsFacturaB)
                    {
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.FacturaB;
                    }
                    else if (lineaFiscal.EsNotaCreditoA)
                    {
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.NotaDeCreditoA;
                    }
                    else if (lineaFiscal.EsNotaCreditoB)
                    {
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.NotaDeCreditoB;
                    }
                    else if (lineaFiscal.EsReciboX)
                    {
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.ReciboX;
                    }
                    else if (lineaFiscal.EsPresupuesto)
                    {
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.Presupuesto;
                    }
                    else if (lineaFiscal.EsNoFiscal)
                    {
                        // The non-fiscal H document also flags its headers and footers as
                        // EsPresupuesto, although its type is DocumentoNoFiscalHomologado rather
                        // than Presupuesto.
                        comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante = TiposComprobante.DocumentoNoFiscalHomologado;
                        comprobanteFiscal2G.Pies.EsPresupuesto = true;
                        comprobanteFiscal2G.Encabezados.EsPresupuesto = true;
                    }
                    else if (lineaFiscal.EsItemDetalle)
                    {
                        comprobanteFiscal2G.Items.AddDescripcionItem(lineaFiscal.Campos[1]);
                    }
                    else if (lineaFiscal.EsItemFiscal)
                    {
                        // The previous raw line, with positions 15 to 19 blanked, is compared to
                        // this line; an exact match is dropped. For example, a 40-character
                        // previous line keeps characters 0-14 and 20-39 around five spaces. Both
                        // strings are written to the console. Items.Add then receives fields 3 and
                        // 4 in swapped order.
                        if (ultimaLinea.Length > 30)
                        {
                            string duplicado = ultimaLinea.Substring(0, 15) + "     " + ultimaLinea.Substring(20);
                            System.Console.WriteLine(duplicado);
                            System.Console.WriteLine(lineaFiscal1G);
                            if (duplicado.Equals(lineaFiscal1G))
                                continue;
                        }
                        // Item de un ticket
                        comprobanteFiscal2G.Items.Add(lineaFiscal.Campos[1], lineaFiscal.Campos[2], lineaFiscal.Campos[4], lineaFiscal.Campos[3], lineaFiscal.Campos[5]);
                    }
                    else if (lineaFiscal.EsItemNoFiscal)
                    {
                        // Item No fiscal
                        comprobanteFiscal2G.Items.Add(lineaFiscal.Campos[1]);
                    }
                    else if (lineaFiscal.EsCierreDocumentoNoFiscalHomologado || lineaFiscal.EsCierreComprobanteFiscal || lineaFiscal.EsCierreComprobanteNoFiscal)
                    {
                        // Any of the ü, E or J closing codes marks the document closed without
                        // finishing it. The later footer 20 or J end line adds it to the list.
                        comprobanteFiscal2G.LlegoAlCierreDelComprobante = true;
                    }
                    else if (lineaFiscal.EsTextoConceptoRecibo)
                    {
                        comprobanteFiscal2G.Pies.EsComprobanteReciboX = true;
                        comprobanteFiscal2G.Pies.Add(lineaFiscal.Campos[1], 0, -1);
                    }
                    else if (lineaFiscal.EsLlaveQueAbre)
                    {
                        // Se ignora
                    }
                    else if (lineaFiscal.EsConsultaSubtotal)
                    {
                        comprobanteFiscal2G.Items.ImprimirSubtotal = true;
                    }
                    else if (lineaFiscal.EsDescuentoGeneral)
                    {
                        if (comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante == TiposComprobante.Presupuesto)
                        {
                            // A presupuesto shows the discount as footer text: the description
                            // padded to 25, then the amount parsed as en-US, formatted in the
                            // current culture and padded to 10. So 12.5 becomes 12.50
                            // right-aligned, 35 characters in all.
                            comprobanteFiscal2G.Pies.Add(lineaFiscal.Campos[1].PadRight(25) + Helper.Convertir(lineaFiscal.Campos[2]).ToString("#,##0.00").PadLeft(10), numFormaPago, -1);
                            numFormaPago++;
                        }
                        else
                        {
                            if (comprobanteFiscal2G.EsMetodoRioNegro)
                            {
                                // Under EsMetodoRioNegro, a negative amount becomes an item
                                // instead of a discount, with the sign flipped and reformatted by
                                // Helper, so -15 is sent as 15.00 alongside "1", "0" and "M". Zero
                                // or positive amounts stay discounts.
                                var valor = Helper.Convertir(lineaFiscal.Campos[2]);
                                if (valor < 0)
                                {
                                    //NOTAS DE CREDITO
                                    valor = valor * -1;
                                    comprobanteFiscal2G.Items.Add(lineaFiscal.Campos[1], "1", "0", Helper.Convertir(valor), "M");
                                }
                                else
                                {
                                    comprobanteFiscal2G.DescuentosGeneral.Add(lineaFiscal.Campos[1], lineaFiscal.Campos[2], lineaFiscal.Campos[3]);
                                }
                            }
                            else
                                comprobanteFiscal2G.DescuentosGeneral.Add(lineaFiscal.Campos[1], lineaFiscal.Campos[2], lineaFiscal.Campos[3]);
                        }
                    }
                    else if (lineaFiscal.EsFormaDePago)
                    {
                        // FormaDePago: D<descripcion>|<monto>
                        if (comprobanteFiscal2G.TipoDocumentoFiscal.TipoComprobante == TiposComprobante.Presupuesto)
                        {
                            // Uses the same 25 plus 10 layout as presupuesto discounts. Other
                            // documents keep the description and amount as a payment entry.
                            comprobanteFiscal2G.Pies.Add(lineaFiscal.Campos[1].PadRight(25) + Helper.Convertir(lineaFiscal.Campos[2]).ToString("#,##0.00").PadLeft(10), numFormaPago, -1);
                        }
                        else
                        {
                            comprobanteFiscal2G.FormasDePago.Add(lineaFiscal.Campos[1], lineaFiscal.Campos[2]);
                        }
                        // Counts payment lines, and a presupuesto's discount lines, and is never
                        // reset, so documents later in the same file continue from where the last
                        // one stopped.
                        numFormaPago++;

                    }
                    else if (lineaFiscal.EsPieVacio)
                    {
                        // Es un PIE vacio
                        if (comprobanteFiscal2G.LlegoAlCierreDelComprobante)
                        {
                            // Reached by empty footers that are not an end line, or by footer 20
                            // while the type is still Ninguno. The close flag again chooses
                            // AddVacios over an empty text entry.
                            comprobanteFiscal2G.Pies.AddVacios(lineaFiscal.Campos[1]);
                        }
                        else
                        {
                            comprobanteFiscal2G.Pies.Add(String.Empty, lineaFiscal.Campos[1]);
                        }
                    }
                    else if (lineaFiscal.EsPie)
                    {
                        // PIE de comprobantes fiscales
                        comprobanteFiscal2G.Pies.Add(lineaFiscal.Campos[2], lineaFiscal.Campos[1]);
                    }
                    else
                    {
                        // ALGO NO ES VALIDO!!
                        throw new Exception("Comienzo de linea item no valido: " + lineaFiscal.Campos[0]);
                    }
                }
                ultimaLinea = lineaFiscal1G;
            }
        }

        /// <summary>
        /// Returns the list field itself, not a copy, so changes made by the caller show here. A
        /// document still open when the spool ends, with no end line, is never added.
        /// </summary>
        public IList<ComprobanteFiscal2G> ObtenerComprobantesFiscal2G()
        {
            return _comprobantesFiscal2G;
        }
        }
}
