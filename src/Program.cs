using ImpresoraFiscal.Hasar._2G.ArchivosVelralix;
using System;
using hfl.argentina;
using System.IO;
using System.Collections.Generic;
using ImpresoraFiscal.Hasar._2G.Extensions;

namespace ImpresoraFiscal.Hasar._2G
{
    class Program
    {
        public static String NUMFISCAL;
        static void Main(string[] args)
        {
            // "limite" mode: args[1] is the printer number. The consumer limit is printed to the
            // console and the program returns before any file is read.
            if (args.Length == 2 && args[0] == "limite")
            {
                HasarImpresoraFiscalRG3561 impresora = new HasarImpresoraFiscalRG3561();
                String direccion = AppSettings.GetConfigParameter("DireccionIP" + args[1]);
                impresora.conectar(direccion);

                Console.WriteLine("Limite en pesos: " + impresora.ConsultarConfiguracionImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR).getValor());
                return;
            }

            // With fewer than two arguments the program exits without writing an output file.
            if (args.Length < 2)
            {
                //No hubo parámetros, cancelar la ejecución
                return;
            }

            //Los parámetros son archivos que existen
            FileInfo archivoFiscal = new FileInfo(args[0]);
            // A missing receipt file also exits silently, since the output path is not used yet.
            if (archivoFiscal.Exists == false)
            {
                return;
            }


            // The output file need not exist. Result and error messages overwrite it.
            FileInfo archivoError = new FileInfo(args[1]);

            //Hacer proceso de sincronización, seteo del número de Pdv y del número de comprobante + 1, actualización de configuración de la impresora fiscal
            bool Sincronizar = (args.Length == 3 && args[2] == "S");

            HasarImpresoraFiscalRG3561 hasar = null;

            try
            {
                #region("Variables del proceso")
                // The file name carries the job data. The first character is the printer number,
                // so it must be a single digit. Characters 2 to 7 are the record number, unless
                // they start with "ARQUE". Example: "1_001234.TXT" gives printer 1 and record
                // 1234. A name shorter than 8 characters throws ArgumentOutOfRangeException, which
                // the ArgumentException handler below catches.
                int NumeroFiscal = int.Parse(archivoFiscal.Name.Substring(0, 1));
                NUMFISCAL = NumeroFiscal.ToString();
                int NumeroFMS = 0;
                string strNumeroFMS = archivoFiscal.Name.Substring(2, 6).ToUpper();
                // For "ARQUE" files NumeroFMS stays 0, and both GrabarNumeroComprobante methods
                // then return without writing anything.
                if (!strNumeroFMS.StartsWith("ARQUE"))
                {
                    NumeroFMS = int.Parse(strNumeroFMS);
                }

                #endregion("Variables del proceso")

                #region("Conectarse a la Impresora Fiscal")
                hasar = new HasarImpresoraFiscalRG3561();
                string DireccionIp = AppSettings.GetConfigParameter("DireccionIP" + NUMFISCAL);
                // A failed connection ends the process inside Conectarse through GrabaError, with
                // exit code 1.
                Conectarse(hasar, DireccionIp, archivoError.FullName, NumeroFiscal, Sincronizar);
                #endregion("Conectarse a la Impresora Fiscal")

                //Si no tiene mi clave en el appSettings o la fecha es menor que la cargada en el appSettings, 
                //siempre asigna el número de QR que tenga la impresora.
                #region("Control del Configuracion Fiscal")

                if (!AppSettings.ExistConfigParameter("UltimaActualizacion"))
                {
                    // Written in the same format as the stamp stored after a sync.
                    AppSettings.SetConfigParameter("UltimaActualizacion", DateTime.MinValue.ToString("dd/MM/yyyy HH:mm:ss"));
                    AppSettings.SetConfigParameter<bool>("ImprimeQR", true);
                }

                DateTime UltimaActualizacion = AppSettings.GetConfigParameter<DateTime>("UltimaActualizacion");
                // Printer settings are resynced only when the settings date is later than the
                // stored stamp. On first run the MinValue seed makes this true.
                if (AppSettings.GetConfigUpdatedDate() > UltimaActualizacion)
                {
                    bool config = AppSettings.GetConfigParameter<bool>("ImprimeQR");
                    String SistemaFC = hasar.ConsultarConfiguracionImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.CONFIGURACION_AGC_SISTEMA_REGIMEN_FC).getValor();
                    // ImprimeQR true maps to "P" and false to "N". The setting is changed only
                    // when it differs, so no Z closing is issued when it already matches.
                    if (config == true && SistemaFC != "P")
                    {
                        // Each printer configuration change in this program is preceded by a Z
                        // closing. Keep that order when adding settings.
                        hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CIERRE_Z);
                        hasar.ConfigurarImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.CONFIGURACION_AGC_SISTEMA_REGIMEN_FC, "P");
                    }
                    if (config == false && SistemaFC != "N")
                    {
                        hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CIERRE_Z);
                        hasar.ConfigurarImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.CONFIGURACION_AGC_SISTEMA_REGIMEN_FC, "N");
                    }
                    // The stamp is stored one minute ahead of now. The block runs again only once
                    // GetConfigUpdatedDate passes it.
                    AppSettings.SetConfigParameter("UltimaActualizacion", DateTime.Now.AddMinutes(1).ToString("dd/MM/yyyy HH:mm:ss"));
                }
                #endregion("Control del Configuracion Fiscal")


                #region("Control del estado fiscal")
                // Only in sync mode. Any state other than positive or emitting cancels whatever is
                // open before printing.
                if (Sincronizar)
                {
                    HasarImpresoraFiscalRG3561.RespuestaConsultarEstado Status = hasar.ConsultarEstado();
                    HasarImpresoraFiscalRG3561.EstadosFiscales estadoFiscal = Status.getEstadoInterno();

                    //3: Estado positivo o Fiscal Abierto
                    //2: Estado fiscal Emisor, o TIQUE N ABIERTO

                    if (estadoFiscal != HasarImpresoraFiscalRG3561.EstadosFiscales.ESTADO_FISCAL_POSITIVO
                        && estadoFiscal != HasarImpresoraFiscalRG3561.EstadosFiscales.ESTADO_FISCAL_EMISORA)
                    {
                        //El estado es inválido. Cancelar la impresión
                        //Cancelamos todo lo emitior o documentos abiertos
                        hasar.Cancelar();
                    }
                }
                #endregion("Control del estado fiscal")

                #region("Control del Limite de compra de 2 productos")
                if (Sincronizar)
                {
                    // 2GCONFIG.JHA in PFISCAL on the root of the receipt file's drive disables
                    // forcing the consumer limit to zero. The read value is compared as "0.00" but
                    // set as "0".
                    if (!File.Exists(Path.Combine(archivoFiscal.Directory.Root.Name, "PFISCAL", "2GCONFIG.JHA")))
                    {
                        String limite = hasar.ConsultarConfiguracionImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR).getValor();
                        if (limite != "0.00")
                        {
                            hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CIERRE_Z);
                            hasar.ConfigurarImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR, "0");
                        }
                    }
                }
                #endregion("Control del Limite de compra de 2 productos")
                ComprobanteFiscal1G Comprobante = null;
                IList<ComprobanteFiscal2G> Comprobantes = null;

                //Control de Número de TIC emitido por el PDV
                #region("TIQUEC")
                String TicC = AppSettings.GetConfigParameter<String>("NumeroTiqueC" + NUMFISCAL);
                int NumeroPos = 0;
                // "0" means the control ticket was never printed. The embedded TIQUEC.JHA is
                // printed once, and the value is stored as "PPPP-NNNNNNNN". Example: POS 3, number
                // 15 gives "0003-00000015".
                if (TicC == "0")
                {
                    //Imprimir un comprobante de control, para saber el número de PDV y el próximo número de TIC
                    byte[] Recurso = Extensions.Resources.getStreamResource("TIQUEC.JHA");
                    Comprobante = new ComprobanteFiscal1G(Recurso);
                    Comprobantes = Comprobante.ObtenerComprobantesFiscal2G();
                    Comprobantes[0].GenerarDocumentoFiscal2G(hasar, null);
                    NumeroPos = hasar.ConsultarDatosInicializacion().getNumeroPos();
                    AppSettings.SetConfigParameter("NumeroTiqueC" + NUMFISCAL, NumeroPos.ToString("0000") + "-" + Comprobantes[0].NumeroComprobante.ToString("00000000"));
                    // This limit check runs whenever the control ticket is printed, regardless of
                    // Sincronizar or 2GCONFIG.JHA.
                    if (hasar.ConsultarConfiguracionImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR).getValor() != "0.00")
                    {
                        hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CIERRE_Z);
                        hasar.ConfigurarImpresoraFiscal(HasarImpresoraFiscalRG3561.Configuracion.LIMITE_COMPROBANTE_A_CONSUMIDOR, "0");
                    }
                }
                else if (TicC.Contains("-"))
                {
                    // In the composite form the first four characters are the POS number, so the
                    // printer is not queried.
                    NumeroPos = int.Parse(TicC.Substring(0, 4));
                }
                else
                {
                    // A plain number is rewritten into the composite form, with the POS number
                    // taken from the printer.
                    NumeroPos = hasar.ConsultarDatosInicializacion().getNumeroPos();
                    int numeroTiqueC = int.Parse(TicC);
                    AppSettings.SetConfigParameter("NumeroTiqueC" + NUMFISCAL, NumeroPos.ToString("0000") + "-" + numeroTiqueC.ToString("00000000"));
                }
                #endregion("TIQUEC")


                #region("CONTROL DE PROCESOS")
                Comprobante = new ComprobanteFiscal1G(archivoFiscal);
                Comprobantes = Comprobante.ObtenerComprobantesFiscal2G();

                // An empty receipt file prints nothing and leaves the output file untouched.
                if (Comprobantes.Count > 0)
                {
                    ComprobanteFiscal2G ComprobanteOriginal = null;

                    //Acciones especiales de la impresora fiscal. Comunes a todas las impresoras fiscales

                    #region("Control de cierrezx")
                    if (Comprobantes.Count > 0 && Comprobantes[0].EsCierreZ)
                    {
                        //Cerrar la jornada de la impresora fiscal
                        hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CIERRE_Z);
                    }
                    else if (Comprobantes.Count > 0 && Comprobantes[0].EsCierreX)
                    {
                        //Cerrar la jornada de la impresora fiscal
                        hasar.CerrarJornadaFiscal(HasarImpresoraFiscalRG3561.TipoReporte.CIERRE_X);
                    }
                    else if (Comprobantes.Count > 0 && Comprobantes[0].EsAuditoriaEntreFechas)
                    {
                        Comprobantes[0].AuditoriaEntreFechas.GenerarDocumentoFiscal2G(hasar, DireccionIp);
                    }
                    else if (Comprobantes.Count > 0 && Comprobantes[0].EsAuditoriaEntreCierres)
                    {
                        Comprobantes[0].AuditoriaEntreCierres.GenerarDocumentoFiscal2G(hasar, DireccionIp);
                    }
                    //AUEN
                    else if (Comprobantes.Count > 0 && Comprobantes[0].TipoDocumentoFiscal.TipoComprobante == HasarImpresoraFiscalRG3561.TiposComprobante.ReciboX)
                    {
                        // For type 902 only the first document is generated and its number saved.
                        // Every remaining document becomes one reprint request. Example: 3
                        // documents give 1 print and 2 reprints.
                        Comprobantes[0].GenerarDocumentoFiscal2G(hasar, ComprobanteOriginal);
                        GrabarNumeroComprobante(NumeroFiscal, NumeroFMS, NumeroPos, Comprobantes[0].NumeroComprobante);

                        for (int i = Comprobantes.Count - 1, j = 0; j < i; j++)
                        {
                            //Por cada comprobante, deberé pedir su reimpresion
                            hasar.PedirReimpresion();
                        }
                    }
                    #endregion("Control de cierrezx")
                    else
                    {
                        for (int i = 0; i < Comprobantes.Count; i++)
                        {
                            ComprobanteFiscal2G docFiscal = Comprobantes[i];

                            //Manejar cada comprobante.
                            //Grabar el número de comprobante custodiado por la impresora fiscal en los registros del archivo.
                            docFiscal.GenerarDocumentoFiscal2G(hasar, ComprobanteOriginal);
                            Console.WriteLine("Salio de la generacion del documento.");
                            // Only the first non-reprint document's number goes into the main
                            // record. That document is then passed to every later one.
                            if (ComprobanteOriginal == null && !docFiscal.EsReimpresion)
                            {
                                ComprobanteOriginal = docFiscal;
                                GrabarNumeroComprobante(NumeroFiscal, NumeroFMS, NumeroPos, docFiscal.NumeroComprobante);
                                Console.WriteLine("Salio de GrabarNumeroComprobante.");
                            }

                            if (!docFiscal.EsReimpresion)
                            {
                                // The copy slot is the document's position in the list, reprints
                                // included, so a reprint's slot is left unwritten.
                                GrabarNumeroComprobanteCopia(NumeroFiscal, NumeroFMS, i, new TipoComprobanteCopia() { TipoComprobante = docFiscal.TipoDocumentoFiscal.TipoComprobante, NumeroComprobante = docFiscal.NumeroComprobante });
                                Console.WriteLine("Salio de GrabarNumeroComprobanteCopia.");
                            }
                        }
                    }
                    // The message always reports Comprobantes[0], even when it is a reprint.
                    File.WriteAllText(archivoError.FullName, "Comprobante numero: " + Comprobantes[0].NumeroComprobante + " impreso correctamente.");
                }
                #endregion("CONTROL DE PROCESOS")
            }
            catch (ArgumentException e)
            {
                // ArgumentException and its subclasses write their message, without the stack, to
                // the output file and exit with code 1. If the failure came before the printer
                // object was created, hasar is null and the inner catch absorbs the Cancelar failure.
                try
                {
                    hasar.Cancelar();
                }
                catch (Exception ex)
                {
                }
                GrabaError(e, archivoError.FullName);
            }
            catch (Exception e)
            {
                // Every other failure cancels open documents if possible, then writes the message
                // chain and stack to the output file and exits with code 1.
                try
                {
                    hasar.Cancelar();
                }
                catch (Exception ex)
                {
                }
                GrabaError(e, archivoError.FullName, true);
            }
            finally
            {
                //seteo en los atributos por defecto.
                hfl.argentina.Hasar_Funcs.AtributosDeTexto Atributos = new hfl.argentina.Hasar_Funcs.AtributosDeTexto();
                // Every user line zone is blanked with text erase on, in these counts: header 3,
                // ticket 3, non-fiscal 4, fiscal 6.
                Atributos.setNegrita(false);
                Atributos.setDobleAncho(false);
                Atributos.setCentrado(false);
                Atributos.setBorradoTexto(true);

                try
                {
                    for (int i = 1; i <= 3; i++)
                    {
                        hasar.ConfigurarZona(i, Atributos, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.ESTACION_TIQUEFACTURA, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.LINEAS_DE_USUARIO_ENCABEZADA);
                    }
                    for (int i = 1; i <= 3; i++)
                    {
                        hasar.ConfigurarZona(i, Atributos, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.ESTACION_TIQUEFACTURA, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.LINEAS_DE_USUARIO_TICKETS);
                    }
                    for (int i = 1; i <= 4; i++)
                    {
                        hasar.ConfigurarZona(i, Atributos, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.ESTACION_TIQUEFACTURA, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.LINEAS_DE_USUARIO_DOCUMENTO_NO_FISCAL);
                    }
                    for (int i = 1; i <= 6; i++)
                    {
                        hasar.ConfigurarZona(i, Atributos, "", HasarImpresoraFiscalRG3561.TiposDeEstacion.ESTACION_TIQUEFACTURA, HasarImpresoraFiscalRG3561.ZonasDeLineasDeUsuario.LINEAS_DE_USUARIO_DOCUMENTO_FISCAL);
                    }
                }
                catch (Exception e)
                {
                    // If the reset fails, including when hasar is null or unreachable, the process
                    // ends with exit code 0.
                    Environment.Exit(0); // uso este metdo porque NET no uso el Return.
                }
            }
        }
        #region("Métodos privados")
        private static void GrabarNumeroComprobante(int NumFiscal, int NumFMS, int PuntoVenta, int NumeroComprobante)
        {
            // Record 0 or receipt number 0 writes nothing.
            if (NumFMS == 0 || NumeroComprobante == 0)
                return;

            using (ArchivoFISCAL archivoFiscal = new ArchivoFISCAL(NumFiscal, ""))
            {
                archivoFiscal.AbrirArchivo();
                archivoFiscal.setRegistroNumero(NumFMS);
                // Stored as 4-digit POS plus 8-digit number with no separator. Example: 3 and 15
                // give "000300000015".
                archivoFiscal.NumeroComprobante = PuntoVenta.ToString("0000") + NumeroComprobante.ToString("00000000");
                archivoFiscal.GrabarRegistro();
            }

            // Failures in the reminder update are swallowed. The main record write above is
            // outside this try, so its errors reach Main.
            try
            {
                //En los comprobantes recordatorios, actualizar el número de comprobante en los recordatorios
                //siempre que estos no tengan el número de comprobante informado
                var directorio = Directory.GetFiles(@"H:\CFISCAL\", "??" + NumFMS.ToString("000000") + ".*");
                if (directorio.Length > 0)
                {
                    // Read and written as code page 437 so the file keeps its encoding.
                    var texto = File.ReadAllText(directorio[0], System.Text.Encoding.GetEncoding(437));

                    texto = texto.Replace("{NROTIC}", NumeroComprobante.ToString("00000000"));
                    File.WriteAllText(directorio[0], texto, System.Text.Encoding.GetEncoding(437));
                }
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Errors here never reach Main. They are written to fiscal.log in the working directory,
        /// overwriting it.
        /// </summary>
        private static void GrabarNumeroComprobanteCopia(int NumFiscal, int NumFMS, int NumeroCopia, TipoComprobanteCopia Comprobante)
        {
            if (NumFMS == 0 || Comprobante.NumeroComprobante == 0)
                return;

            try
            {
                using (ArchivoFISCALCopias archivoFiscal = new ArchivoFISCALCopias(NumFiscal))
                {
                    archivoFiscal.AbrirArchivo();
                    archivoFiscal.setRegistroNumero(NumFMS);
                    // The record is read and positioned again before only slot NumeroCopia is set.
                    // Keep this order.
                    archivoFiscal.LeerRegistro();
                    archivoFiscal.setRegistroNumero(NumFMS);
                    archivoFiscal.setNumeroComprobante(NumeroCopia, Comprobante);
                    archivoFiscal.GrabarRegistro();
                }
            }
            catch (Exception ex)
            {
                //Manejar excepción
                try
                {
                    File.WriteAllText("fiscal.log", "Erro al grabar en el registro: " + NumFMS + ", el numero de comprobante copia: " + NumeroCopia
                        + ", en H:\\MAESTROS\\FISCAL" + NumFiscal.ToString("00") + "C");
                }
                catch (Exception ex1) { }
            }

        }
        private static void Conectarse(HasarImpresoraFiscalRG3561 hasar, String IP, String ArchivoSalida, int numeroFiscal, Boolean sincronizar)
        {
            try
            {
                /*EXPLICACION DE LAS EXCEPCIONES que son las unicas que me interesan en este metodo.*/
                /*
                 * 
                ImpresorFiscalException;
                ImpresorFiscalComException;
                CommandSynchException;
                InvalidProtocolException;
                *
                * 
                * CASO 1:
                *    ** Estando la impresora apagada se produce una ImpresorFiscalException con la siguiente descripcion
                 *          "No se puede conectar con la impresora fiscal."
                 * 
                 * CASO: 2: 
                 *    ** Estando la impresora prendida y se produce un error en la conexion con la IP se producia una ImpresorFiscalException con la siguiente descripcion
                 *          "Error conectando con la impresora fiscal, la DireccionIP no se corresponde.
                 *               Verifique que la impresora fiscal este respondiendo en la direccion 192.168.4.125."
                 * 
                 * CASO: 3: 
                 *         "Error conectando con la impresora fiscal"
                 * 
                 * CASO: 4: 
                 *          "Error conectando con la impresora fiscal.  Invalid response received. Expected size was at least 11 actual size is 0"
                 * 
                 * 
                 * CASO: 5: 
                 *          "Error conectando con la impresora fiscal.  Invalid response received. Expected size was at least 11 actual size is 0"
                 * 
                 * 
                 * CASO: 6: 
                   *          "Error conectando con la impresora fiscal.   ACK expected, and ToRespond."
                   * 
                   * CASO: 7:  (IFH 2G Protocolo	=[4])
                   *          "Error conectando con la impresora fiscal.  DLL INCOMPATIBLE CON IFH 2G
                   *              DLL 2G Protocolo	=[5]
                   *              IFH 2G Protocolo	=[4]
                   *      "
                 */

                HasarImpresoraFiscalRG3561.RespuestaConsultarVersion version = null;
                String strerrorVersion = null;
                if (sincronizar)
                {
                    // Sync mode alone gets longer timeouts, a real connection and the protocol
                    // check.
                    hasar.establecerTiempoDeEspera(30000);
                    hasar.establecerTiempoDeEsperaLecturaEscritura(35000);
                }
                if (sincronizar)
                    hasar.conectar(IP);
                else
                {

                    // Outside sync mode no connection is opened. The address is written into the
                    // private ipAddress of both the printer object and its CommandData. The read
                    // back is only for the console line.
                    hasar.SetPrivateField("ipAddress", IP);
                    var hasarIpAddress = hasar.GetPrivateField("ipAddress");

                    var commandData = hasar.GetPrivateField("CommandData");
                    commandData.SetPrivateField("ipAddress", IP);

                    Console.WriteLine("hasar.IpAddress: " + hasarIpAddress);
                }


                if (sincronizar)
                {
                    //Control de la versión de la DLL de HASAR, otra vez
                    hasar.ConsultarConfiguracionRed();
                    hasar.ConsultarDatosInicializacion();
                    hasar.ObtenerVersionProtocolo();
                    hasar.ObtenerRevision();
                    version = hasar.ConsultarVersion();
                    // A printer protocol newer than the library's fails. The catch below wraps it,
                    // so the version text appears as the inner message.
                    if (version.getVersionProtocolo() > hasar.ObtenerVersionProtocolo())
                    {
                        strerrorVersion = "DLL INCOMPATIBLE CON IFH 2G" + "\r\n"
                         + "DLL 2G Protocolo\t=[" + hasar.ObtenerVersionProtocolo() + "]" + "\r\n"
                         + "IFH 2G Protocolo\t=[" + version.getVersionProtocolo() + "]" + "\r\n";

                        throw new Exception(strerrorVersion);
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Any connection failure, version mismatch included, ends the process here.
                // GrabaError exits with code 1, with no stack trace.
                GrabaError(new Exception("\r\n\r\nError abriendo la comunicación por Red con la Impresora Fiscal. Chequee la conexión de los cables en ambos extremos.\r\nVea con su tócnico que verifique si esta correcta la configuración de la fiscal: (Direccion IP: " + IP + " - numero de fiscal: " + numeroFiscal.ToString() + ".\r\nSi la IP cambió, edite en el archivo " + "'H:\\PFISCAL\\SPOOL2G.exe.config' el registro 'DireccionIP" + numeroFiscal.ToString() + "'.", ex), ArchivoSalida);
            }
        }
        #endregion("Métodos privados")

        #region("Métodos comunes")
        /// <summary>
        /// Builds the outer message followed by each inner message on its own line, then optionally
        /// the outer stack. Writes it with an "Error: " prefix and exits with code 1. Example: "A"
        /// wrapping "B" gives "Error: A", "B".
        /// </summary>
        static void GrabaError(Exception Ex, string ArchivoSalida, bool IncluirStack = false)
        {
            Exception Error = Ex.InnerException;
            String Mensaje = Ex.Message;
            while (Error != null)
            {
                Mensaje += System.Environment.NewLine + Error.Message;
                Error = Error.InnerException;
            }
            Mensaje += System.Environment.NewLine;
            if (IncluirStack)
                Mensaje += Ex.StackTrace + System.Environment.NewLine;

            File.WriteAllText(ArchivoSalida, "Error: " + Mensaje);
            Console.WriteLine(Mensaje);
            System.Environment.Exit(1);  // uso este metdo porque NET no uso el Return.
        }
        #endregion("Métodos comunes")

    }
}
