/*
 * Builds and prints one fiscal document on a Hasar second-generation printer through the
 * hfl.argentina.HasarImpresoraFiscalRG3561 driver, or reprints an existing one by number.
 * ComprobanteFiscal2G owns the sections (headers, document type, items, general adjustments,
 * payments, footers), which the caller fills through their Add methods before calling
 * GenerarDocumentoFiscal2G. A new document is driven in a fixed order: headers, type, items,
 * general adjustments, payments, footers, CerrarDocumento, then blanking of header and footer
 * zones. Item generation may append a "Pagó:" payment to FormasDePago, so items must run before
 * payments. An optional ComprobanteOriginal supplies the number for {NROTIC} headers, and when it
 * is null the cash drawer is opened.
 */
namespace ImpresoraFiscal.Hasar._2G
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._2G;
	
	/// <summary>
	/// One fiscal document: the flags and sections filled by the caller, plus the entry point that
	/// either copies an existing voucher or prints a new one.
	/// </summary>
	public class ComprobanteFiscal2G
	{
		public bool EsMetodoRioNegro { get; set; }
		public bool EsCierreZ { get; set; }
		public bool EsCierreX { get; set; }
		public bool EsAuditoriaEntreFechas { get; set; }
		public AuditoriaEntreFechas2G AuditoriaEntreFechas { get; set; }
		public bool EsAuditoriaEntreCierres { get; set; }
		public AuditoriaEntreCierres2G AuditoriaEntreCierres { get; set; }
		public bool EsReimpresion { get; set; }
		public TipoComprobanteFiscal2G TipoDocumentoFiscal { get; set; }
		public EncabezadosComprobante2G Encabezados { get; set; }
		public ItemsComprobante2G Items { get; set; }
		public DescuentosGeneralComprobante2G DescuentosGeneral { get; set; }
		public FormasDePagoComprobante2G FormasDePago { get; set; }
		public PiesComprobante2G Pies { get; set; }
		/// <summary>
		/// On reprint this is the number to copy; on a new document it is overwritten with the
		/// number reported by TipoDocumentoFiscal after that section runs.
		/// </summary>
		public int NumeroComprobante { get; set; }
		public bool LlegoAlCierreDelComprobante { get; set; }
		
		/// <summary>
		/// Every section is created here, so Add calls and generation never meet a null section
		/// unless the caller replaces one.
		/// </summary>
		public ComprobanteFiscal2G()
		{
			this.TipoDocumentoFiscal = new TipoComprobanteFiscal2G();
			this.Encabezados = new EncabezadosComprobante2G();
			this.Items = new ItemsComprobante2G();
			this.DescuentosGeneral = new DescuentosGeneralComprobante2G();
			this.FormasDePago = new FormasDePagoComprobante2G();
			this.Pies = new PiesComprobante2G();
		}
		
		/// <summary>
		/// Reprint path: CopiarComprobante is tried with several voucher types until one does not
		/// throw. New-document path: each section prints in turn on the same hasar instance, and
		/// the document is then closed.
		/// </summary>
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, ComprobanteFiscal2G ComprobanteOriginal)
		{
			
			if (this.EsReimpresion)
			{
				// Starts true and is set to false by the first CopiarComprobante call that returns
				// without throwing, so here true means the copy has not happened yet.
				bool imprimio = true;
				// The caller's type is tried first only when it differs from the enum's default
				// value; its exception is swallowed so the fallback chain below still runs.
				if (this.TipoDocumentoFiscal.TipoComprobante != default(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante))
				{
					try
					{
						hasar.CopiarComprobante(this.TipoDocumentoFiscal.TipoComprobante, this.NumeroComprobante);
						imprimio = false;
					}
					catch { }
				}
				
				if (imprimio)
				{
					try
					{
						// Fallback order is Tique, TiqueFacturaA, TiqueFacturaB,
						// TiqueNotaDeCreditoA, TiqueNotaDeCreditoB, ReciboX, stopping at the first
						// that does not throw. Example: if number 15 exists only as TiqueFacturaB,
						// the first two calls throw, the third succeeds and the chain stops.
						hasar.CopiarComprobante(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.Tique, this.NumeroComprobante);
						imprimio = false;
					}
					catch
					{
						try
						{
							hasar.CopiarComprobante(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.TiqueFacturaA, this.NumeroComprobante);
							imprimio = false;
						}
						catch
						{
							try
							{
								hasar.CopiarComprobante(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.TiqueFacturaB, this.NumeroComprobante);
								imprimio = false;
							}
							catch
							{
								try
								{
									hasar.CopiarComprobante(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaDeCreditoA, this.NumeroComprobante);
									imprimio = false;
								}
								catch
								{
									try
									{
										hasar.CopiarComprobante(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.TiqueNotaDeCreditoB, this.NumeroComprobante);
										imprimio = false;
									}
									catch
									{
										try
										{
											hasar.CopiarComprobante(hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboX, this.NumeroComprobante);
											imprimio = false;
										}
										catch
										{
											
										}
									}
								}
							}
						}

					}
				}
				
				// Reached with true only when every attempted copy threw; all those exceptions are
				// discarded, and this single message is thrown in their place.
				if (imprimio)
				{
					throw new Exception("El comprobante numero: " + this.NumeroComprobante + " no fue impreso por esta Hasar 2G!");
				}
			}
			else
			{
				// Headers run before the type section and read TipoDocumentoFiscal.NombreCliente
				// and DireccionCliente to drop header lines that repeat the customer's data.
				this.Encabezados.GenerarDocumentoFiscal2G(hasar, this, ComprobanteOriginal);
				
				this.TipoDocumentoFiscal.GenerarDocumentoFiscal2G(hasar);
				
				// Must follow the type section, which is where the number is produced.
				this.NumeroComprobante = this.TipoDocumentoFiscal.NumeroComprobante;
				
				// Checked before item generation, so it sees every item, including negative ones
				// that receipts later fold away. Each item needs a non-null Descripcion, because
				// StartsWith is called on every one.
				if (this.Items.Items.Any(x => x.Descripcion.StartsWith("IPROSS") || x.Descripcion.StartsWith("* IPROSS")))
				{
					this.Pies.ImprimeAutorizacionEnCodigoBarras = true;
				}
				
				// For receipts this removes negative items and adds a "Pagó:" payment, so the
				// later checks and the payment section see the changed data.
				this.Items.GenerarDocumentoFiscal2G(hasar, this, ComprobanteOriginal);
				
				// The prefixes include a trailing space and may be preceded by "* ". Both "PAMI "
				// and "IOMA " set the same EsPAMI flag on the footer.
				if (this.Items.Items.Any(x => x.Descripcion.StartsWith("PAMI ") || x.Descripcion.StartsWith("* PAMI ")))
				{
					this.Pies.EsPAMI = true;
				}
                else
                {
                    if (this.Items.Items.Any(x => x.Descripcion.StartsWith("IOMA ") || x.Descripcion.StartsWith("* IOMA ")))
                    {
                        this.Pies.EsPAMI = true;
                    }
                }
				
				// General adjustments print after all items, in the order they were added.
				this.DescuentosGeneral.GenerarDocumentoFiscal2G(hasar);
				
				// Must run after items, because receipts receive their "Pagó:" payment during item
				// generation.
				this.FormasDePago.GenerarDocumentoFiscal2G(hasar, this);
				
				this.Pies.GenerarDocumentoFiscal2G(hasar);
				
				// Closes only after the footer section has been sent.
				hasar.CerrarDocumento();
				
				// With an original document supplied, the drawer is not opened.
				if (ComprobanteOriginal == null)
				{
					Console.WriteLine("Abriendo el cajon de dinero...");
					hasar.AbrirCajonDinero();
				}
				
				// Runs after the document is closed. It blanks only header zones registered
				// through AddVacios.
				this.Encabezados.LimpiarEncabezados(hasar);
				this.Pies.LimpiarPies(hasar);
			}
		}
	}
}

namespace ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._2G
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._2G;
	using hfl.argentina;
	using Hasar_Funcs = hfl.argentina.Hasar_Funcs;
	
	/// <summary>
	/// A single general discount or surcharge line, printed through ImprimirAjuste with a
	/// non-negative amount.
	/// </summary>
	public class DescuentoGeneralComprobante2G
	{
		public string Descripcion { get; set; }
		public double Monto { get; set; }
		public HasarImpresoraFiscalRG3561.TiposDeAjustes TipoDeAjuste { get; set; }
		public void GenerarDocumentoFiscal2G (hfl.argentina.HasarImpresoraFiscalRG3561 hasar)
		{
			// Replaces a blank description with "." in the stored object, so ImprimirAjuste
			// receives a non-blank text.
			if(string.IsNullOrWhiteSpace(this.Descripcion))
		    {
		        this.Descripcion = ".";
		    }
			hasar.ImprimirAjuste(this.Descripcion, this.Monto, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeDisplay.ImprimoYAcumulo, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDePrecio.PrecioUnitarioCalculado, "", this.TipoDeAjuste);
		}
	}
	
	public class DescuentosGeneralComprobante2G
	{
		/// <summary>
		/// Kept in insertion order, which is the print order.
		/// </summary>
		public IList<DescuentoGeneralComprobante2G> Descuentos {get; set;}
		
		public DescuentosGeneralComprobante2G()
		{
			this.Descuentos = new List<DescuentoGeneralComprobante2G>();
		}
		
		/// <summary>
		/// The code "m" means a discount and any other code a surcharge. A negative amount flips
		/// the type and stores its absolute value. Examples: ("m", "-5") gives Recargo 5, ("x",
		/// "10") gives Recargo 10, ("m", "10") gives Descuento 10.
		/// </summary>
		public void Add(string Descripcion, string sMonto, string sTipoDeAjuste)
		{
			double monto = Helper.Convertir(sMonto);
			hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeAjustes tipoajuste = (sTipoDeAjuste == "m" ? hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeAjustes.Descuento : hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeAjustes.Recargo);
			
			if (monto < 0)
			{
				monto *= -1;
				tipoajuste = (sTipoDeAjuste == "m" ? hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeAjustes.Recargo : hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeAjustes.Descuento);
			}
			
			this.Descuentos.Add(new DescuentoGeneralComprobante2G{ Descripcion = Descripcion, Monto = monto, TipoDeAjuste = tipoajuste });
		}
		
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar)
		{
			foreach(DescuentoGeneralComprobante2G x in this.Descuentos)
			{
				x.GenerarDocumentoFiscal2G(hasar);
			}
		}

	}
	/// <summary>
	/// Header lines keyed by PosicionFiscal. They are printed into the CabeceraLider and
	/// CabeceraUsuario zones and can later be blanked.
	/// </summary>
	public class EncabezadosComprobante2G
	{
		public bool EsPresupuesto { get; set; }
		/// <summary>
		/// Lines to print. A PosicionFiscal appears at most once here when lines are added only
		/// through Add.
		/// </summary>
		public IList<EncabezadoComprobante2G> Encabezados { get; set; }
		/// <summary>
		/// Markers for zones to blank after the document. Only their PosicionFiscal is used when
		/// clearing.
		/// </summary>
		public IList<EncabezadoComprobante2G> EncabezadosVacios { get; set; }
		
		public EncabezadosComprobante2G()
		{
			this.Encabezados = new List<EncabezadoComprobante2G>();
			this.EncabezadosVacios = new List<EncabezadoComprobante2G>();
		}
		
		/// <summary>
		/// An unparsable position becomes 0, because TryParse writes 0 on failure.
		/// </summary>
		public void Add(string Encabezado, string PosicionFiscal)
		{
			int posicionFiscal = 0;
			int.TryParse(PosicionFiscal, out posicionFiscal);
			
			this.Add(Encabezado, posicionFiscal);
		}
		
		/// <summary>
		/// Works as an upsert by position. An existing position with empty text is removed, and
		/// with text it is replaced. A new position with text is appended with PosicionInterna =
		/// Count + 1, and with empty text it is ignored. PosicionInterna is overwritten once the
		/// line is printed.
		/// </summary>
		public void Add(string Encabezado, int PosicionFiscal)
		{
			EncabezadoComprobante2G encabezado = this.Encabezados.FirstOrDefault(x => x.PosicionFiscal == PosicionFiscal);
			
			if (encabezado != null)
			{
				if (string.IsNullOrEmpty(Encabezado))
				{
					this.Encabezados.Remove(encabezado);
				}
				else
				{
					encabezado.Texto = Encabezado;
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(Encabezado))
				{
					this.Encabezados.Add(new EncabezadoComprobante2G(Encabezado, PosicionFiscal, this.Encabezados.Count + 1));
				}
			}
		}
		
		/// <summary>
		/// The -1 start value never survives, because TryParse writes 0 on failure. A marker is
		/// recorded only if a header already exists at that position, so AddVacios must follow the
		/// matching Add.
		/// </summary>
		public void AddVacios(string PosicionFiscal)
		{
			int posicionFiscal = -1;
			int.TryParse(PosicionFiscal, out posicionFiscal);
			
			EncabezadoComprobante2G encabezado = this.Encabezados.FirstOrDefault(x => x.PosicionFiscal == posicionFiscal);
			
			if (encabezado != null)
			{
				this.EncabezadosVacios.Add(new EncabezadoComprobante2G(string.Empty, posicionFiscal, encabezado.PosicionInterna));
			}
		}
					
		/// <summary>
		/// Prints every header into a printer zone. Before that it substitutes {NROTIC} and removes
		/// lines that contain the customer's name or address.
		/// </summary>
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, ComprobanteFiscal2G EsteComprobante, ComprobanteFiscal2G ComprobanteOriginal)
		{
			Hasar_Funcs.AtributosDeTexto Estilo = new Hasar_Funcs.AtributosDeTexto();
			Estilo.setNegrita(false);
			Estilo.setDobleAncho(false);
			Estilo.setCentrado(false);
			Estilo.setBorradoTexto(false);
			
			// Replaces the list with a sorted copy, so the index e below follows PosicionFiscal
			// order. Other code that reads Encabezados afterwards sees this order and the
			// removals.
			this.Encabezados = this.Encabezados.OrderBy(x => x.PosicionFiscal).ToList();
			
			for (var e = 0 ; e < this.Encabezados.Count ; e++)
			{
				// Substitution happens only when an original is supplied. Otherwise the line falls
				// through to the customer checks. For non-budget originals the number is
				// zero-padded to eight digits, for example 1234 becomes "00001234".
				if (this.Encabezados[e].Texto.Contains("{NROTIC}") && ComprobanteOriginal != null)
				{
					if(ComprobanteOriginal.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.PresupuestoNoFiscalHomologado )
					{
						this.Encabezados[e].Texto = this.Encabezados[e].Texto.Replace("{NROTIC}", ComprobanteOriginal.NumeroComprobante.ToString("PRESUPUESTO"));
					}
					else
					{
						this.Encabezados[e].Texto = this.Encabezados[e].Texto.Replace("{NROTIC}", ComprobanteOriginal.NumeroComprobante.ToString("00000000"));
					}
				}
				else
				{
					// Removing at e and decrementing keeps the index on the element that slid into
					// place. Because of this, later lines move into lower zone slots.
					if (!string.IsNullOrEmpty(EsteComprobante.TipoDocumentoFiscal.NombreCliente) && this.Encabezados[e].Texto.Contains(EsteComprobante.TipoDocumentoFiscal.NombreCliente))
					{
						this.Encabezados.RemoveAt(e);
						e--;
						continue;
					}
					
					if (!string.IsNullOrEmpty(EsteComprobante.TipoDocumentoFiscal.DireccionCliente) && this.Encabezados[e].Texto.Contains(EsteComprobante.TipoDocumentoFiscal.DireccionCliente))
					{
						this.Encabezados.RemoveAt(e);
						e--;
						continue;
					}
				}
				
				// The Estilo object is shared across the loop, so it is reset for each line: the
				// first line and "Vn:" lines are bold, and cambioEstilo sets double width.
				Estilo.setNegrita(e == 0);
				Estilo.setDobleAncho(false);
				
				if (this.Encabezados[e].Texto.StartsWith("Vn:"))
				{
					Estilo.setNegrita (true);
				}
				
				// Must run before ConfigurarZona, since it can switch on double width in Estilo
				// and strips the marker character from the text.
				string textoSinEstilo = this.cambioEstilo (Estilo, this.Encabezados[e].Texto);
				
				if ( e < 3 )
				{
					this.setPosicionZona(hasar, this.Encabezados[e], e + 1, Estilo, textoSinEstilo, hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.CabeceraLider);
				}
				else if ( e > 2 )
				{
					this.setPosicionZona(hasar, this.Encabezados[e], e - 2, Estilo, textoSinEstilo, hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.CabeceraUsuario);
				}
			}
		}
		
		/// <summary>
		/// Writes the line to the printer, then records the line and zone on the header so
		/// LimpiarEncabezados can find it again.
		/// </summary>
		private void setPosicionZona(hfl.argentina.HasarImpresoraFiscalRG3561 hasar,
		                              EncabezadoComprobante2G Encabezado,
		                              int NumeroLinea,
		                              Hasar_Funcs.AtributosDeTexto Atributos,
		                              string Descripcion,
		                              hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario IdentificadorZona)
		{
			hasar.ConfigurarZona(NumeroLinea, Atributos, Descripcion, hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeEstacion.Ticket, IdentificadorZona);
			Encabezado.setPosicionZona(NumeroLinea, IdentificadorZona);
		}
		
		/// <summary>
		/// Erase attributes with empty text. Each marker is matched again by PosicionFiscal to the
		/// current header, and that header's recorded line and zone are blanked. Headers removed
		/// during generation are not found, so they are skipped.
		/// </summary>
		public void LimpiarEncabezados(hfl.argentina.HasarImpresoraFiscalRG3561 hasar)
		{
			Hasar_Funcs.AtributosDeTexto Atributos = new Hasar_Funcs.AtributosDeTexto();
			Atributos.setNegrita(false);
			Atributos.setDobleAncho(false);
			Atributos.setCentrado(false);
			Atributos.setBorradoTexto(true);
			
			for(var e = 0 ; e < this.EncabezadosVacios.Count ; e++)
			{
				EncabezadoComprobante2G encabezado = this.Encabezados.FirstOrDefault(x => x.PosicionFiscal == this.EncabezadosVacios[e].PosicionFiscal);
				
				if (encabezado != null)
				{
					hasar.ConfigurarZona(encabezado.PosicionInterna, Atributos, string.Empty, hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeEstacion.Ticket, encabezado.Zona);
				}
			}
		}
		
		/// <summary>
		/// Blanks as many zone lines as there are headers, using the same index-to-zone mapping as
		/// printing rather than the stored positions. Example: five headers clear CabeceraLider 1
		/// to 3 and CabeceraUsuario 1 to 2.
		/// </summary>
		public void LimpiarTodosEncabezados(hfl.argentina.HasarImpresoraFiscalRG3561 hasar)
		{
			Hasar_Funcs.AtributosDeTexto Atributos = new Hasar_Funcs.AtributosDeTexto();
			Atributos.setNegrita(false);
			Atributos.setDobleAncho(false);
			Atributos.setCentrado(false);
			Atributos.setBorradoTexto(true);
			
			for(int e = 0; e < this.Encabezados.Count; e++)
			{
				if (e < 3)
				{
					hasar.ConfigurarZona(e + 1, Atributos, string.Empty, hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeEstacion.Ticket, hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.CabeceraLider);
				}
				else if ( e > 2 )
				{
					hasar.ConfigurarZona(e - 2, Atributos, string.Empty, hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeEstacion.Ticket, hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.CabeceraUsuario);
				}
			}
		}
		
		/// <summary>
		/// Needs a non-empty string, since Encabezado[0] is read. Text starting with a character
		/// from space up to 'z' is returned unchanged. Any other first character, including '{',
		/// '|', '}', '~' and non-ASCII characters, is stripped, and only U+25A0 also sets double
		/// width. For example, "■TOTAL" becomes "TOTAL" in double width, and an unsubstituted
		/// "{NROTIC}" loses its '{'.
		/// </summary>
		private string cambioEstilo(Hasar_Funcs.AtributosDeTexto Estilo, string Encabezado)
		{
			char Simbolo = Encabezado[0];
			
			if(Simbolo >= ' ' && Simbolo < '{')
			{
				return Encabezado;
			}
			else
			{
				Encabezado = Encabezado.Substring(1);
			}
			
			switch (Simbolo)
			{
				case '\u25A0':
					Estilo.setDobleAncho(true);
					break;
			}
			
			return Encabezado;
		}
	}
	/// <summary>
	/// One payment line. Every payment is sent in PagoTotalDocumento mode.
	/// </summary>
	public class FormaDePagoComprobante2G
	{
		public string Descripcion { get; set; }
		public double Monto { get; set; }
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar)
		{
			hasar.ImprimirPago(this.Descripcion, this.Monto, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDePago.PagoTotalDocumento);
		}
	}
	
	public class FormasDePagoComprobante2G
	{
		public IList<FormaDePagoComprobante2G> FormasDePago { get; set; }
		
		public FormasDePagoComprobante2G()
		{
			this.FormasDePago = new List<FormaDePagoComprobante2G>();
		}
		
		public void Add(string Descripcion, string sMonto)
		{
			double monto = Helper.Convertir(sMonto);
					
			this.FormasDePago.Add(new FormaDePagoComprobante2G{ Descripcion = Descripcion, Monto = monto });
		}
		/// <summary>
		/// Used by item generation to add the computed "Pagó:" total for receipts.
		/// </summary>
		public void Add(string Descripcion, double Monto)
		{
			this.FormasDePago.Add(new FormaDePagoComprobante2G{ Descripcion = Descripcion, Monto = Monto });
		}
		
		/// <summary>
		/// Receipts (A, B or X) get a "Recibo" concept line before their payments.
		/// </summary>
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, ComprobanteFiscal2G EsteComprobante)
		{
			if (EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboA ||
			    EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboB ||
			    EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboX)
			{
				hasar.ImprimirConceptoRecibo("Recibo");
			}
			
			foreach (FormaDePagoComprobante2G x in this.FormasDePago)
			{
				x.GenerarDocumentoFiscal2G(hasar);
			}
		}
	}
	public class ItemComprobante2G
	{
		/// <summary>
		/// When true, the item prints as generic text with no amount. Add(string) sets it, and that
		/// overload leaves price and quantity at 0.
		/// </summary>
		public bool ItemNoFiscal { get; set; }
		/// <summary>
		/// Extra lines printed as fiscal text before the item itself. For receipts, notes about
		/// folded negative items are also added here.
		/// </summary>
		public IList<string> DescripcionesItem { get; set; }
		public string Descripcion { get; set; }
		public double Cantidad { get; set; }
		public double PrecioUnitario { get; set; }
		public hfl.argentina.HasarImpresoraFiscalRG3561.CondicionesIVA CondicionIVA { get; set; }
		public double AlicuotaIVA { get; set; }
		public hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto Modo_Suma_Monto { get; set; }
		
		public ItemComprobante2G()
		{
			this.DescripcionesItem = new List<string>();
		}
		
		/// <summary>
		/// The caller passes EsFacturaComoRecibo as Negrita, so in receipts the text is bold and
		/// the bonification path is never taken.
		/// </summary>
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, bool Negrita)
		{
			hfl.argentina.Hasar_Funcs.AtributosDeTexto Atributos = new hfl.argentina.Hasar_Funcs.AtributosDeTexto();
			Atributos.setNegrita(Negrita);
			Atributos.setDobleAncho(false);
			Atributos.setCentrado(false);
			Atributos.setBorradoTexto(false);
			
			foreach (string x in this.DescripcionesItem)
			{
				hasar.ImprimirTextoFiscal(Atributos, x);
			}
			
			if (this.ItemNoFiscal)
			{
				hasar.ImprimirTextoGenerico(Atributos ,this.Descripcion);
			}
			else
			{
				
				// Outside receipts, SumaTotal items print as a Bonificacion adjustment of the
				// absolute total. For example, quantity 2 at -3.5 prints a bonification of 7.00.
				if (!Negrita && this.Modo_Suma_Monto == hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto.SumaTotal)
				{
					hasar.ImprimirAjuste(this.Descripcion, Math.Abs(this.Cantidad * this.PrecioUnitario), hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeDisplay.ImprimoYAcumulo, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDePrecio.PrecioUnitarioCalculado, "", hfl.argentina.HasarImpresoraFiscalRG3561.TiposDeAjustes.Bonificacion);
				}
				else
				{
					hasar.ImprimirItem(this.Descripcion, this.Cantidad, this.PrecioUnitario, this.CondicionIVA, this.AlicuotaIVA, this.Modo_Suma_Monto, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeImpuestosInternos.NoUsadoEnPrimeraFactura, 0, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeDisplay.ImprimoYAcumulo, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDePrecio.PrecioUnitarioCalculado, 1, "1", "1", hfl.argentina.HasarImpresoraFiscalRG3561.UnidadesMedida.Ninguna);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Collects items and prints them. Extra description lines are buffered until the next fiscal
	/// item is added.
	/// </summary>
	public class ItemsComprobante2G
	{
		public bool ImprimirSubtotal { get; set; }
		public IList<ItemComprobante2G> Items { get; set; }
		
		public ItemsComprobante2G()
		{
			this.Items = new List<ItemComprobante2G>();
			this._itemDescripciones = new List<string>();
		}
		
		/// <summary>
		/// Pending extra lines. A non-fiscal Add(string) leaves them pending, so they attach to the
		/// next fiscal item.
		/// </summary>
		private IList<string> _itemDescripciones;
		public void AddDescripcionItem(string Descripcion)
		{
			this._itemDescripciones.Add(Descripcion);
		}
		
		public void Add(string Descripcion)
		{
			this.Items.Add(new ItemComprobante2G{ ItemNoFiscal = true, Descripcion = Descripcion });
		}
		
		/// <summary>
		/// Quantity, rate and price strings are converted with Helper.Convertir.
		/// </summary>
		public void Add(string Descripcion, string sCantidad, string sAlicuotaIVA, string sPrecioUnitario, string sModo_Suma_Monto)
		{
			double cantidad = Helper.Convertir(sCantidad);
			double alicuotaIVA = Helper.Convertir(sAlicuotaIVA);
			double precioUnitario = Helper.Convertir(sPrecioUnitario);
			
			// A rate of exactly 0 marks the item Exento; any other rate marks it IVAInscripto.
			hfl.argentina.HasarImpresoraFiscalRG3561.CondicionesIVA condIVA = (alicuotaIVA == 0 ? hfl.argentina.HasarImpresoraFiscalRG3561.CondicionesIVA.Exento :
			                                                                   hfl.argentina.HasarImpresoraFiscalRG3561.CondicionesIVA.IVAInscripto);
			
			// Only the exact, case-sensitive code "M" selects SumaValorUnitario; anything else,
			// including null, selects SumaTotal.
			hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto modoDeMonto = (sModo_Suma_Monto == "M" ? hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto.SumaValorUnitario :
			                                                                   hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto.SumaTotal);
			
			this.Items.Add(new ItemComprobante2G{ Descripcion= Descripcion, Cantidad = cantidad, DescripcionesItem = this._itemDescripciones,
			               AlicuotaIVA = alicuotaIVA, CondicionIVA = condIVA, PrecioUnitario = precioUnitario, Modo_Suma_Monto = modoDeMonto });
			
			// A fresh buffer keeps later extra lines from attaching to the item just added.
			this._itemDescripciones = new List<string>();
		}
		
		/// <summary>
		/// Prints all items and sums their signed totals. For receipts it first folds negative
		/// prices into positive items, and afterwards it adds a "Pagó:" payment.
		/// </summary>
		public void GenerarDocumentoFiscal2G(hfl.argentina.HasarImpresoraFiscalRG3561 hasar, ComprobanteFiscal2G EsteComprobante, ComprobanteFiscal2G ComprobanteOriginal)
		{
			double TotalPagado = 0;
			
			// True for ReciboA, ReciboB and ReciboX.
			bool EsFacturaComoRecibo = (EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboA ||
			                            EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboB) ||
            							EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboX;
			
			if (EsFacturaComoRecibo)
			{
				//En un recibo no se pueden poner precios negativos, asi que resto los neg y positivos
				double precioNeg = 0;
				// Each negative item is folded into the first item with a positive price, then
				// removed. Example: A has quantity 2 at 10, B has quantity 1 at -6. A receives "B
				// $-6.00, resta de A $20.00" and its price becomes 10 + (-6 × 1 / 2) = 7. If no
				// positive item exists, the negative item is still removed and its amount is
				// applied nowhere.
				for (int e = 0; e < this.Items.Count; e++)
				{
					if (this.Items[e].PrecioUnitario < 0)
					{
						precioNeg += this.Items[e].PrecioUnitario;
						
						for (int g = 0; g < this.Items.Count; g++)
						{
							if (this.Items[g].PrecioUnitario > 0)
							{
								string Descripcion = this.Items[e].Descripcion + " $" + (this.Items[e].PrecioUnitario * this.Items[e].Cantidad).ToString ("###,##0.00");
								Descripcion += ", resta de " + this.Items[g].Descripcion;
								Descripcion += " $" + (this.Items[g].PrecioUnitario * this.Items[g].Cantidad).ToString ("###,##0.00");
								
								this.Items[g].DescripcionesItem.Add(Descripcion);
								
								//Agrego el descuentos donde hay saldo o un item para no dar precios
								//negativos.
								this.Items[g].PrecioUnitario += this.Items[e].PrecioUnitario * this.Items[e].Cantidad / this.Items[g].Cantidad;
								break;
							}
						}
						
						this.Items.RemoveAt(e);
						e--;
					}
				}
			}
			
			// For DocumentoNoFiscalHomologado, header lines from index 3 onward are printed as
			// generic text. They come from this document if it has more than three headers,
			// otherwise from the original.
			if (EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.DocumentoNoFiscalHomologado)
			{
				IList<EncabezadoComprobante2G> Encabezados = null;
				
				if (EsteComprobante.Encabezados.Encabezados.Count > 3)
				{
					Encabezados = EsteComprobante.Encabezados.Encabezados;
				}
				else if (ComprobanteOriginal != null && ComprobanteOriginal.Encabezados.Encabezados.Count > 3)
				{
					Encabezados = ComprobanteOriginal.Encabezados.Encabezados;
				}
				
				if (Encabezados != null)
				{
					hfl.argentina.Hasar_Funcs.AtributosDeTexto Atributos = new hfl.argentina.Hasar_Funcs.AtributosDeTexto();
					
					for (int c = 3; c < Encabezados.Count; c++)
					{
						hasar.ImprimirTextoGenerico(Atributos, Encabezados[c].Texto);
					}
				}
			}
			
			// Every item that is not SumaTotal prints before any SumaTotal item, whatever order
			// they were added in.
			foreach (ItemComprobante2G x in this.Items.Where(x => x.Modo_Suma_Monto != hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto.SumaTotal))
			{
				x.GenerarDocumentoFiscal2G(hasar, EsFacturaComoRecibo);
				// TotalPagado sums signed quantity × price. A negative SumaTotal item lowers it
				// even though it prints as a positive bonification: 20 at full price plus 2 × -3.5
				// gives 13.
				TotalPagado += (x.PrecioUnitario * x.Cantidad);
			}
			
			// Every SumaTotal item is printed and added to TotalPagado, in file order.
			foreach (ItemComprobante2G sumaDescuento in this.Items.Where(x => x.Modo_Suma_Monto == hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeMonto.SumaTotal))
			{
				sumaDescuento.GenerarDocumentoFiscal2G(hasar, EsFacturaComoRecibo);
				TotalPagado += (sumaDescuento.PrecioUnitario * sumaDescuento.Cantidad);
			}
			
			if (EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboA ||
			    EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboB ||
			    EsteComprobante.TipoDocumentoFiscal.TipoComprobante == hfl.argentina.HasarImpresoraFiscalRG3561.TiposComprobante.ReciboX)
			{
				// The payment is only queued here. FormasDePago prints it later in the document's
				// sequence.
				EsteComprobante.FormasDePago.Add("Pagó:", TotalPagado);
			}
			
			// The subtotal is optional, and any exception from ConsultarSubtotal is discarded.
			if (this.ImprimirSubtotal)
			{
				try
				{
					hasar.ConsultarSubtotal(hfl.argentina.HasarImpresoraFiscalRG3561.ImpresionSubtotal.Normal, hfl.argentina.HasarImpresoraFiscalRG3561.ModosDeDisplay.ImprimoYAcumulo);
				}
				catch{}					
			}
		}
	}
	
	/// <summary>
	/// PosicionFiscal is the caller's key and sort order. PosicionInterna and Zona hold the printer
	/// zone line once the header is printed.
	/// </summary>
	public class EncabezadoComprobante2G
	{
		public int PosicionFiscal { get; set; }
		public int PosicionInterna { get; set; }
		public hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario Zona { get; set; }
		public string Texto { get; set; }
		
		public EncabezadoComprobante2G(string Texto, int PosicionFiscal, int PosicionInterna)
		{
			this.Texto = Texto;
			this.PosicionFiscal = PosicionFiscal;
			this.PosicionInterna = PosicionInterna;
		}
		
		/// <summary>
		/// Called after ConfigurarZona so that clearing uses the line and zone the text was
		/// actually written to.
		/// </summary>
		public void setPosicionZona (int Posicion, hfl.argentina.HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario Zona)
		{
			this.PosicionInterna = Posicion;
			this.Zona = Zona;
		}
	}
}
