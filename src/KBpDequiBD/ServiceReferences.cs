namespace KBpDequiBD.ServiceReference {
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBpDequiWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKBpDequiWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBpDequiWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_GetRecords", ReplyAction="http://kactus/IKBpDequiWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_DataRequest", ReplyAction="http://kactus/IKBpDequiWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBpDequiWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_GetParams", ReplyAction="http://kactus/IKBpDequiWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_RowRequest", ReplyAction="http://kactus/IKBpDequiWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/AS_Execute", ReplyAction="http://kactus/IKBpDequiWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpDequiWCF/ProgramLogin", ReplyAction="http://kactus/IKBpDequiWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/Generic", ReplyAction = "http://kactus/IKBpDequiWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKBpDequiWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
       
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKBpDequiWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKBpDequiWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/GenerarRMT", ReplyAction = "http://kactus/IKBpDequiWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKBpDequiWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);       

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKBpDequiWCF/EjecutarSQL", ReplyAction = "http://kactus/IKBpDequiWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
