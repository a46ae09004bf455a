/*
 * Collects footer texts keyed by fiscal position and writes them into the printer's user-line
 * footer zones. The first four go to zone 1 and the rest to zone 3. For a presupuesto it can also
 * load a barcode taken from a footer text. That is the PAMI recipe number as EAN13 or an
 * authorization code as ITF. The expected order is Add and AddVacios, then
 * GenerarDocumentoFiscal2G, then LimpiarPies. LimpiarPies uses the zone and line that generation
 * stored on each footer and the barcode value it recorded.
 */
using hfl.argentina;
using hfl.argentina.Hasar_Funcs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImpresoraFiscal.Hasar._2G.ComprobanteFiscal._2G
{
    /// <summary>
    /// Clase que se utiliza para representar los pies que se pueden agregar a un comprobante fiscal 2G
    /// </summary>
    /// 
    public class PiesComprobante2G
    {
        public bool EsComprobanteReciboX { get; set; }
        public bool EsPresupuesto { get; set; }
        public bool EsPAMI { get; set; }
        public bool ImprimeAutorizacionEnCodigoBarras { get; set; }
        /// <summary>
        /// Holds the exact string last loaded as a barcode, so LimpiarPies can send the same value
        /// back with SinCodigo.
        /// </summary>
        public string ImprimioCodigoBarras { get; set; }
        /// <summary>
        /// Lista de los pies de página 
        /// </summary>
        public IList<PieComprobante2G> Pies { get; set; }
        /// <summary>
        /// Lista donde los pies están vacíos
        /// </summary>
        public IList<PieComprobante2G> PiesVacios { get; set; }

        /// <summary>
        /// Constructor 2G
        /// </summary>
        public PiesComprobante2G()
        {
            this.Pies = new List<PieComprobante2G>();
            this.PiesVacios = new List<PieComprobante2G>();
        }

        /// <summary>
        /// int.TryParse leaves 0 when the text is not a number, so an unparsable position is stored
        /// under fiscal position 0.
        /// </summary>
        public void Add(string Pie, string PosicionFiscal)
        {
            int posicionFiscal = 0;
            int.TryParse(PosicionFiscal, out posicionFiscal);
            this.Add(Pie, posicionFiscal);
        }

        /// <summary>
        /// Agrega un pie al comprobante fiscal 2G
        /// </summary>
        /// <param name="Pie">Texto que se desea agregar</param>
        /// <param name="PosicionFiscal">Posición en el comprobante fiscal</param>
        public void Add(string Pie, int PosicionFiscal, int pos = -1)
        {
            // Fiscal position acts as a unique key, so adding at an existing position never
            // creates a duplicate.
            PieComprobante2G pieComprobante2G = this.Pies.FirstOrDefault((PieComprobante2G x) => x.PosicionFiscal == PosicionFiscal);

            if (pieComprobante2G != null)
            {
                // Empty or null text removes the existing footer and non-empty text replaces its
                // text. An empty text for an unknown position adds nothing, so Pies never holds
                // empty entries added through this method.
                if (string.IsNullOrEmpty(Pie))
                {
                    this.Pies.Remove(pieComprobante2G);
                }
                else
                {
                    pieComprobante2G.Texto = Pie;
                }
            }
            else if (!string.IsNullOrEmpty(Pie))
            {
                // The new footer's internal position is its 1-based insertion order. For example,
                // with two footers stored it gets 3.
                this.Pies.Add(new PieComprobante2G(Pie, PosicionFiscal, this.Pies.Count + 1));
            }
        }

        public void AddVacios(string PosicionFiscal)
        {
            // TryParse sets 0 on failure, so the -1 start value never survives the call.
            int posicionFiscal = -1;
            int.TryParse(PosicionFiscal, out posicionFiscal);
            PieComprobante2G pieComprobante2G = this.Pies.FirstOrDefault((PieComprobante2G x) => x.PosicionFiscal == posicionFiscal);
            if (pieComprobante2G != null)
            {
                // Only positions that currently have a footer are queued for blanking, with empty
                // text.
                this.PiesVacios.Add(new PieComprobante2G("", posicionFiscal, pieComprobante2G.PosicionInterna));
            }
        }

        /// <summary>
        /// Genera el documento fiscal el cual se imprime en el comprobante
        /// </summary>
        /// <param name="hasar">Parámetro utilizado el setear las zonas de líneas de usuario</param>
        public void GenerarDocumentoFiscal2G(HasarImpresoraFiscalRG3561 hasar)
        {
            // One attributes object is shared by every line. cambioEstilo resets bold and double
            // width on each call, so one line's style does not carry over to the next.
            AtributosDeTexto atributosDeTexto = new AtributosDeTexto();
            atributosDeTexto.setNegrita(false);
            atributosDeTexto.setDobleAncho(false);
            atributosDeTexto.setCentrado(false);
            atributosDeTexto.setBorradoTexto(false);
            for (int i = 0; i < this.Pies.Count; i++)
            {
                // cambioEstilo reads the first character, so every text here must be non-empty,
                // which holds for footers added through Add.
                string pie = this.cambioEstilo(atributosDeTexto, this.Pies[i].Texto);
                if (i < 4)
                {
                    this.setPosicionZona(hasar, this.Pies[i], i + 1, atributosDeTexto, pie, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.PiePagina_Zona1);
                }
                else if (i > 3)
                {
                    this.setPosicionZona(hasar, this.Pies[i], i - 3, atributosDeTexto, pie, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.PiePagina_Zona3);
                }
            }

            if (this.EsPresupuesto)
            {
                // The recipe barcode is tried only for a presupuesto that is flagged PAMI or has a
                // footer mentioning PAMI.
                if (this.EsPAMI || this.Pies.Any((PieComprobante2G x) => x.Texto.Contains("PAMI")))
                {
                    if (this.Pies.Any((PieComprobante2G x) => x.Texto.Contains("Receta/Matricula:")))
                    {
                        string receta = this.Pies.First((PieComprobante2G x) => x.Texto.Contains("Receta/Matricula:")).Texto;
                        // Takes the 13 characters right after the 17-character label
                        // "Receta/Matricula:", assuming the label starts the text. If they begin
                        // with "00", the window moves one character to the right.
                        receta = receta.Substring(17, 13);
                        if (receta.StartsWith("00"))
                        {
                            receta = this.Pies.First((PieComprobante2G x) => x.Texto.Contains("Receta/Matricula:")).Texto;
                            receta = receta.Substring(18, 13);
                        }
                        long numeroReceta = 0L;
                        // The value must parse and lie between 1 and 999999999998, so it has at
                        // most 12 digits.
                        if (long.TryParse(receta, out numeroReceta) && numeroReceta > 0L && numeroReceta < 999999999999L)
                        {
                            hasar.CargarCodigoBarras(HasarImpresoraFiscalRG3561.TiposDeCodigoDeBarras.EAN13, numeroReceta.ToString());
                            this.ImprimioCodigoBarras = numeroReceta.ToString();
                        }
                        // Once a recipe footer exists, the authorization barcode below is skipped,
                        // even when the recipe number failed to parse.
                        return;
                    }
                }
            }

            if (this.EsPresupuesto)
            {
                // "Codigo Autorizacion:" takes precedence, and "-Autor:" is the fallback label.
                PieComprobante2G pieComprobante2G = this.Pies.FirstOrDefault((PieComprobante2G x) => x.Texto.Contains("Codigo Autorizacion:"));
                if (pieComprobante2G == null)
                {
                    pieComprobante2G = this.Pies.FirstOrDefault((PieComprobante2G x) => x.Texto.Contains("-Autor:"));
                }
                if (pieComprobante2G != null)
                {
                    string autorizacion = pieComprobante2G.Texto;
                    // The code is what follows the label found, whatever precedes it.
                    string etiqueta = autorizacion.Contains("Codigo Autorizacion:") ? "Codigo Autorizacion:" : "-Autor:";
                    // Keeps the trimmed text after the label wherever it appears. For example,
                    // "CAE-Autor: 12345" yields "12345".
                    autorizacion = autorizacion.Substring(autorizacion.IndexOf(etiqueta) + etiqueta.Length).Trim();
                    Console.WriteLine("Codigo de barras: '" + autorizacion + "'");
                    long numeroAutorizacion = 0L;
                    // Accepts 1 to 9999999999998, at most 13 digits.
                    if (long.TryParse(autorizacion, out numeroAutorizacion) && numeroAutorizacion > 0L && numeroAutorizacion < 9999999999999L)
                    {
                        Console.WriteLine("Codigo de barras: '" + numeroAutorizacion.ToString() + "'");
                        // ITF encodes digits in pairs, so an odd-length number gets a leading
                        // zero. For example, 12345 becomes "012345".
                        string codigoITF = numeroAutorizacion.ToString().Length % 2 == 0 ? numeroAutorizacion.ToString() : ("0" + numeroAutorizacion.ToString());
                        hasar.CargarCodigoBarras(HasarImpresoraFiscalRG3561.TiposDeCodigoDeBarras.ITF, codigoITF);
                        this.ImprimioCodigoBarras = codigoITF;
                    }
                }
            }
        }

        /// <summary>
        /// Método que se utiliza para setear las zonas de líneas de usuario
        /// </summary>
        /// <param name="hasar"></param>
        /// <param name="Pie"></param>
        /// <param name="NumeroLinea"></param>
        /// <param name="Atributos"></param>
        /// <param name="Descripcion"></param>
        /// <param name="IdentificadorZona"></param>
        private void setPosicionZona(HasarImpresoraFiscalRG3561 hasar, PieComprobante2G Pie, int NumeroLinea, AtributosDeTexto Atributos, string Descripcion, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario IdentificadorZona)
        {
            hasar.ConfigurarZona(NumeroLinea, Atributos, Descripcion, HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionTicket, IdentificadorZona);
            // Records the line and zone on the footer, so LimpiarPies can later blank exactly that
            // line.
            Pie.setPosicionZona(NumeroLinea, IdentificadorZona);
        }

        /// <summary>
        /// Limpia los pies que parametrizamos en el 2G
        /// </summary>
        public void LimpiarPies(HasarImpresoraFiscalRG3561 hasar)
        {
            AtributosDeTexto atributosDeTexto = new AtributosDeTexto();
            atributosDeTexto.setNegrita(false);
            atributosDeTexto.setDobleAncho(false);
            atributosDeTexto.setCentrado(false);
            // With text erasing on and an empty description, ConfigurarZona clears the line
            // instead of writing it.
            atributosDeTexto.setBorradoTexto(true);
            for (int i = 0; i < this.PiesVacios.Count; i++)
            {
                // The zone and line come from the live Pies entry, not from the queued copy. Their
                // values are only meaningful after GenerarDocumentoFiscal2G has set them.
                PieComprobante2G pieComprobante2G = this.Pies.FirstOrDefault((PieComprobante2G x) => x.PosicionFiscal == this.PiesVacios[i].PosicionFiscal);
                if (pieComprobante2G != null)
                {
                    hasar.ConfigurarZona(pieComprobante2G.PosicionInterna, atributosDeTexto, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionTicket, pieComprobante2G.Zona);
                }
            }
            if (!string.IsNullOrEmpty(this.ImprimioCodigoBarras))
            {
                // Only runs if generation actually loaded a barcode.
                hasar.CargarCodigoBarras(HasarImpresoraFiscalRG3561.TiposDeCodigoDeBarras.SinCodigo, this.ImprimioCodigoBarras);
            }
        }

        /// <summary>
        /// Blanks every footer line by recomputing the same index-to-zone mapping as generation,
        /// without relying on stored zones.
        /// </summary>
        public void LimpiarTodosPies(HasarImpresoraFiscalRG3561 hasar)
        {
            AtributosDeTexto atributosDeTexto = new AtributosDeTexto();
            atributosDeTexto.setNegrita(false);
            atributosDeTexto.setDobleAncho(false);
            atributosDeTexto.setCentrado(false);
            atributosDeTexto.setBorradoTexto(true);
            for (int i = 0; i < this.Pies.Count; i++)
            {
                if (i < 4)
                {
                    hasar.ConfigurarZona(i + 1, atributosDeTexto, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionTicket, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.PiePagina_Zona1);
                }
                else if (i > 3)
                {
                    hasar.ConfigurarZona(i - 3, atributosDeTexto, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.EstacionTicket, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.PiePagina_Zona3);
                }
            }
        }

        private string cambioEstilo(AtributosDeTexto Estilo, string Pie)
        {
            // Text containing "A IMPUTAR" prints bold and double width, and any other text resets
            // both.
            if (Pie.Contains("A IMPUTAR"))
            {
                Estilo.setNegrita(true);
                Estilo.setDobleAncho(true);
            }
            else
            {
                Estilo.setNegrita(false);
                Estilo.setDobleAncho(false);
            }
            char c = Pie[0];
            // A first character from space up to 'z' is kept as printable text. Any other first
            // character is treated as a marker and removed.
            if (c >= ' ' && c < '{')
            {
                return Pie;
            }
            Pie = Pie.Substring(1);
            if (c == '■')
            {
                // The '■' marker also turns bold on, after the reset above. For example, "■TOTAL"
                // prints "TOTAL" in bold.
                Estilo.setNegrita(true);
            }
            return Pie;
        }
    }
}
